/*
 * Holds the top-level Language entries and picks one. CultureLookup finds the entry that matches
 * the thread's current culture, and GetChildLanguage turns a chosen name into a CultureInfo. Both
 * store their pick in one shared field, so a lookup that finds nothing returns an earlier pick.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;

namespace LANTARIACustomBootStrapper.Classes.Configuration
{
    public class Languages
    {
        private Language selectedLanguage;

        [XmlElement("Language")]
        public List<Language> Language { get; set; }

        /// <summary>
        /// OverRide default culture if it is Simplified/Traditional Chinese
        /// </summary>
        /// <param name="selectedlang"></param>
        /// <returns></returns>
        public CultureInfo GetChildLanguage(string selectedlang)
        {
            // If several entries share the name, the last one wins. For the two Chinese names the
            // first nested Language is used instead, so those entries need at least one child.
            foreach (var lang in this.Language.Where(lang => lang.Name != null && lang.Name == selectedlang))
            {
                switch (lang.Name ){
                    case "zh-CHS":  
                        selectedLanguage = lang.SubLanguage.First();    
                    break;

                    case "zh-CHT":  
                        selectedLanguage = lang.SubLanguage.First();
                    break;

                    default:
                     selectedLanguage = lang;
                    break;
                    };//Select subLanguage
            }
            // When no entry matched, this uses the language an earlier call left in the field.
            return new CultureInfo(selectedLanguage.Name);
        }

        /// <summary>
        /// Check if current culture is a main language(zh/en)
        /// Return it
        /// </summary>  
        /// <returns></returns>
        public Language CultureLookup()
        {
            foreach (var i in Language)
            {
                // The first top-level entry whose name or child list matches ends the search.
                if (i.Name != null && i.Name == CultureInfo.CurrentCulture.Name)
                {
                    selectedLanguage = i;
                    break;
                }
                else if (i.SubLanguage != null)
                {
                    // A culture found among an entry's children returns the parent entry, not the
                    // child.
                    if( i.SubLanguage.Find(x => x.Name == CultureInfo.CurrentCulture.Name) != null){
                        selectedLanguage= i;
                        break;
                    }
                }
            }
            return selectedLanguage;
        }
    }
}
