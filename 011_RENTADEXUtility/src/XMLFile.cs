using System.Xml;

namespace RENTADEX.Utility
{
    /// <summary>
    /// Reads elements and attributes of an XML file by XPath.
    /// </summary>
    public class XMLFile
    {
        private XmlDocument _document;

        public void OpenFile(string fileName)
        {
            _document = new XmlDocument();
            _document.Load(fileName);
        }

        /// <summary>
        /// The number of elementName children of the elements at path.
        /// </summary>
        public int GetCountElements(string path, string elementName)
        {
            return _document.SelectNodes(path + "/" + elementName).Count;
        }

        /// <summary>
        /// The attribute of the element at index among those at path; empty when the attribute is
        /// missing.
        /// </summary>
        public string GetAttribute(string path, string attributeName, int index)
        {
            return ((XmlElement)_document.SelectNodes(path)[index]).GetAttribute(attributeName);
        }

        public void CloseFile()
        {
            _document = null;
        }
    }
}
