using System.Collections;

namespace LANTARIAControls.Helpers
{
    /// <summary>
    /// The texts of the installer's pages and controls, as LocalizationHelper.SetCulture loaded them
    /// for the current culture.
    /// </summary>
    public static class ApplicationController
    {
        public static Hashtable HashTable { get; set; }

        /// <summary>
        /// The text of the key; the key itself when no text is loaded for it.
        /// </summary>
        public static string GetTranslation(string translationKey)
        {
            string returnValue = HashTable != null ? HashTable[translationKey] as string : null;

            return string.IsNullOrEmpty(returnValue) ? translationKey : returnValue;
        }
    }
}
