/*
 * Loads a key/value dictionary from the assemblySettings element of the config file that sits
 * beside an assembly's code base, and serves lookups from it by key. GetConfig reads the XML and
 * passes the first matching element to DictionarySectionHandler. It returns null when no such
 * element exists, and logs the error and returns null when the file can't be read or parsed. The
 * indexer turns a null dictionary, a missing key or a non-string value into an empty string.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Reflection;
using System.Xml;
using SelraRel.APIBase;

namespace SelraRel
{
    public class AssemblySettings
    {
        private readonly IDictionary settings;

        /// <summary>
        /// NoInlining keeps this constructor in its own frame, so GetCallingAssembly reports the
        /// assembly of the code that created the instance rather than one further up the stack.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public AssemblySettings() : this(Assembly.GetCallingAssembly()) { }

        public AssemblySettings(Assembly asm) => settings = GetConfig(asm);

        public string this[string key] => settings?[key] as string ?? "";

        public static IDictionary GetConfig() => GetConfig(Assembly.GetCallingAssembly());

        public static IDictionary GetConfig(Assembly asm)
        {
            try
            {
                // CodeBase is a file URI, which XmlTextReader accepts directly, so the file read
                // is the assembly's name plus ".config" in the same folder.
                var path = asm.CodeBase + ".config";
                var configXmlDoc = new XmlDocument();

                using (var reader = new XmlTextReader(path))
                {
                    // A null resolver stops the reader from fetching external DTDs or entities
                    // that the file refers to.
                    reader.XmlResolver = null;
                    configXmlDoc.Load(reader);
                    foreach (XmlNode node in configXmlDoc.GetElementsByTagName("assemblySettings"))
                    {
                        if (node.LocalName == "assemblySettings")
                        {
                            var section = new DictionarySectionHandler();
                            // DictionarySectionHandler turns the element's add children into
                            // key/value pairs.
                            return (IDictionary)section.Create(null, null, node);
                        }
                    }

                }
            }
            catch (Exception ex)
            {              
              AppEventLog.LogErrorMessage(ex.Message);
            }

            return null;
        }
    }
}
