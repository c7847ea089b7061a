using System;
using System.Diagnostics;
using RENTADEX.Configuration;

namespace NextGenDMClientWebSvc
{
    /// <summary>
    /// Dials the dial-up (RAS) connection that the settings name (UseRasConnection,
    /// RasConnectionName) for one exchange with the server, and hangs it up when disposed unless
    /// asked to keep it. With UseRasConnection off it does nothing.
    /// </summary>
    public sealed class RasConnection : IDisposable
    {
        private readonly bool _keepConnected;
        private readonly bool _dialed;

        public RasConnection(bool keepConnected)
        {
            _keepConnected = keepConnected;
            if (AppSettingsBase.UseRasConnection && !string.IsNullOrEmpty(AppSettingsBase.RasConnectionName))
                _dialed = RasDial("\"" + AppSettingsBase.RasConnectionName + "\"");
        }

        public void Dispose()
        {
            if (_dialed && !_keepConnected)
                RasDial("\"" + AppSettingsBase.RasConnectionName + "\" /disconnect");
        }

        private static bool RasDial(string arguments)
        {
            try
            {
                using (var process = Process.Start(new ProcessStartInfo("rasdial.exe", arguments) { UseShellExecute = false, CreateNoWindow = true }))
                {
                    process.WaitForExit();
                    return process.ExitCode == 0;
                }
            }
            catch (Exception ex)
            {
                LantariaSvcLog.LogError("rasdial " + arguments + ": " + ex);
                return false;
            }
        }
    }
}
