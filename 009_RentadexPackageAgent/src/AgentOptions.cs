/*
 * Decides whether the agent window is shown by reading a numeric AgentState value under the local
 * machine RENTADEX client key. Only the value 1 means visible.
 */
using System;
using Microsoft.Win32;
using Rentadex.PackageEngine;

namespace Rentadex.PackageAgent
{
    internal static class AgentOptions
    {
        private const string CstrPakAgentState = "AgentState";

        public static bool IsAgentVisible()
        {
            var localMachineKey = Registry.LocalMachine;
            try
            {
                var clientKey = localMachineKey.OpenSubKey("SOFTWARE\\RENTADEX\\NextGenDMClient");
                var value = 0;
                if (clientKey != null)
                {
                    var agentStateValue = clientKey.GetValue(CstrPakAgentState);
                    // A missing subkey or value leaves 0, and a value that does not parse is
                    // forced to 0, so anything other than exactly 1 means invisible.
                    if (agentStateValue != null && !Int32.TryParse(agentStateValue.ToString(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out value))
                    {
                        value = 0;
                    }
                }
                if (value == 1)
                {
                    EngineEventLog.LogInfo("Agent is Visible");
                    return true;
                }
                EngineEventLog.LogInfo("Agent is Invisible");
                return false;
            }
            catch
            {
                // Any registry failure, such as denied access, reports invisible.
                EngineEventLog.LogError("Unable to open the RENTADEX subkey!");
                return false;
            }
            finally
            {
                // Closes the LocalMachine root handle on every path, including the early returns.
                localMachineKey.Close();
            }
        }
    }
}
