/*
 * Holds a package's entries, each a name plus a directory flag, in an ordered collection and a
 * name-keyed dictionary that both start empty; no code here fills either one or keeps the two in
 * step.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Rentadex.PackageEngine
{
    public class PackageEntry
    {
        public string Name { get; set; }
        public bool IsDirectory { get; set; }
    }

    public class PackageItems
    {
        public PackageItems()
        {
            EntryList = new Collection<PackageEntry>();
            EntryMap = new Dictionary<string, PackageEntry>();
        }

        public Collection<PackageEntry> EntryList { get; }

        public Dictionary<string, PackageEntry> EntryMap { get; }
    }

    public class VariableEntry
    {
    }
}
