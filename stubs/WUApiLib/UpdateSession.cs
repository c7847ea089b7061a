// Stand-in for the UpdateSession COM class of the Windows Update Agent (WUApiLib), which this
// machine doesn't have (COM activation aborts a Mono process). Its interop types are embedded in
// the assembly that uses them (007's GeneralWCFService/App_WebReferences.cs), so this file is
// compiled into NextGenDMClientWebSvc. There is no Windows Update here, so the history it
// searches holds no entry.
using System.Collections;
using System.Linq;

namespace WUApiLib
{
    public class UpdateSession
    {
        public IUpdateSearcher CreateUpdateSearcher()
        {
            return new UpdateSearcher();
        }

        private sealed class UpdateSearcher : IUpdateSearcher
        {
            public int GetTotalHistoryCount()
            {
                return 0;
            }

            public IUpdateHistoryEntryCollection QueryHistory(int startIndex, int Count)
            {
                return new UpdateHistory();
            }
        }

        private sealed class UpdateHistory : IUpdateHistoryEntryCollection
        {
            public IEnumerator GetEnumerator()
            {
                return Enumerable.Empty<IUpdateHistoryEntry>().GetEnumerator();
            }
        }
    }
}
