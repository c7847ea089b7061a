/*
 * Holds a list of Property items that XmlSerializer reads and writes as repeated Property elements
 * under a PropertyList root; the getter hands out an array copy and the setter replaces the list
 * contents.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;



namespace Rentadex.PackageEngine
{
    [XmlRoot("PropertyList", IsNullable = false)]
    public class PropertyList
    {
        private ArrayList listProperty;

        public PropertyList()
        {
            this.listProperty = new ArrayList();
        }

        [XmlElement("Property")]
        public Property[] Properties
        {
            get
            {
                // Returns a new array on each read, so changing the returned array does not change
                // the list.
                Property[] pProperty = new Property[this.listProperty.Count];
                this.listProperty.CopyTo(pProperty);
                return pProperty;
            }
            set
            {
                // Assigning null keeps the current items instead of clearing them.
                if (value == null) return;
                Property[] pProperty = (Property[])value;
                this.listProperty.Clear();
                foreach (Property property in pProperty)
                {
                    this.listProperty.Add(property);
                }
            }
        }

        /// <summary>
        /// Returns the zero-based index at which the property was added.
        /// </summary>
        public int AddProperty(Property property)
        {
            return (this.listProperty.Add(property));
        }
    }

}
