/*
 * Switches the current thread to another Windows identity and back. ImpersonateUserStart logs on
 * with credentials, loads that user's profile, impersonates, and finds the user's hive under
 * HKEY_USERS for HKCU(). ImpersonateLoggedOnUserStart instead takes the token of the active
 * console session's user, with no profile or hive. ImpersonateUserEnd, Dispose and the finalizer
 * all call UndoImpersonation, which reverts the thread and releases the key, profile and token,
 * resetting each field. The fields hold one session's state, so each Start is expected to be
 * followed by ImpersonateUserEnd or Dispose.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Microsoft.Win32;
using LANNEVAN.ProxyUtility;
using EngineEventLog = LANNEVAN.ProxyUtility.ProxyUtility; // built in the proxy utility, it logs through the utility's logger

namespace Rentadex.PackageEngine
{
    public class Impersonator : IDisposable
    {
        /// <summary>
        /// Non-null only while impersonating; UndoImpersonation uses it to decide whether to
        /// revert.
        /// </summary>
        private WindowsImpersonationContext _impersonationContext;
        /// <summary>
        /// Duplicated impersonation token owned by this instance; it is needed for profile
        /// unloading and is closed last in UndoImpersonation.
        /// </summary>
        private IntPtr _impersonationToken = IntPtr.Zero;
        private IntPtr _regKeyHandle = IntPtr.Zero;
        /// <summary>
        /// Set to Load only after LoadUserProfile succeeds, so UndoImpersonation unloads a profile
        /// only if one was actually loaded.
        /// </summary>
        private ProfileBehaviour _profileBehaviour;
        /// <summary>
        /// Kept between calls because LoadUserProfile fills in hProfile, which UnloadUserProfile
        /// later needs.
        /// </summary>
        private SafeNativeMethods.PROFILEINFO _profileInfo;
        /// <summary>
        /// The impersonated user's hive key under HKEY_USERS; this instance owns it and disposes it
        /// on undo or when a later match replaces it.
        /// </summary>
        private RegistryKey _curUserKey;

        public Impersonator()
        {

        }

        /// <summary>
        /// Uses an interactive logon and loads the profile; on failure it logs and rethrows the
        /// Win32Exception.
        /// </summary>
        public void ImpersonateUserStart(string domainName, string userName, string password)
        {
            ImpersonateValidUser(domainName, userName, password, LoginType.Interactive, ProfileBehaviour.Load);
        }

        /// <summary>
        /// Needs no credentials. If there is no active console session or no user token, it only
        /// logs an error and returns without impersonating, which callers cannot see from the
        /// return.
        /// </summary>
        public void ImpersonateLoggedOnUserStart()
        {
            ImpersonateLoggedOnUser();
        }

        public void ImpersonateUserEnd()
        {
            UndoImpersonation();
        }

        /// <summary>
        /// Null unless ImpersonateUserStart found a matching hive; the logged-on-user path never
        /// sets it. UndoImpersonation disposes the key, so it must not be used after ending.
        /// </summary>
        public RegistryKey HKCU()
        {
            return _curUserKey;
        }

        /// <summary>
        /// Can throw, because UndoImpersonation rethrows failures to revert or unload the profile.
        /// </summary>
        public void Dispose()
        {
            UndoImpersonation();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs the same cleanup when Dispose was not called.
        /// </summary>
        ~Impersonator()
        {
            UndoImpersonation();
        }

        /// <summary>
        /// The steps run in order: revert, logon, duplicate the token, load the profile,
        /// impersonate, then scan the hives. The profile loads before impersonation starts, so it
        /// is loaded under the process identity. Any failed native call throws a Win32Exception
        /// carrying the last error, which is logged and rethrown.
        /// </summary>
        private void ImpersonateValidUser(string domainName, string userName, string password, LoginType loginType, ProfileBehaviour profileBehaviour)
        {
            EngineEventLog.LogInfo(string.Format(CultureInfo.InvariantCulture,
                "[Impersonation] About to impersonate as domain '{0}', user '{1}'.", domainName, userName));

            try
            {
                // An empty domain becomes null, which also makes fullName below fall back to the
                // machine name.
                if (domainName != null && domainName.Length <= 0)
                {
                    domainName = null;
                }

                // This primary logon token is needed only for duplication; the finally block
                // closes it on every path.
                var token = IntPtr.Zero;
                try
                {
                    // Reverting first makes the logon, duplication and profile load run under the
                    // process identity, not an earlier impersonation.
                    if (SafeNativeMethods.RevertToSelf())
                    {
                        if (SafeNativeMethods.LogonUser(userName, domainName, password, (int)loginType, SafeNativeMethods.LOGON32_PROVIDER_DEFAULT, ref token) != 0)
                        {
                            // get an impersonation token
                            if (SafeNativeMethods.DuplicateToken(token, (int)SafeNativeMethods.SECURITY_IMPERSONATION_LEVEL.SecurityImpersonation, ref _impersonationToken) != 0)
                            {
                                // E.g. domain "CORP" and user "bob" give "CORP\bob", which is
                                // matched against each hive's account name; with no domain, the
                                // local account "MACHINE\bob".
                                var fullName = (domainName ?? Environment.MachineName) + "\\" + userName;
                                CheckLoadProfile(fullName, profileBehaviour);

                                // Impersonation begins only after the profile is loaded, so the
                                // registry scan below runs as the impersonated user.
                                var tempWindowsIdentity = new WindowsIdentity(_impersonationToken);
                                _impersonationContext = tempWindowsIdentity.Impersonate();
                                // HKEY_USERS holds one subkey per loaded hive, including the
                                // profile just loaded.
                                var users = Registry.Users;
                                var keyNames = users.GetSubKeyNames();
                                IterateOverUsers(fullName, users, keyNames);
                            }
                            else
                            {
                                throw new Win32Exception(Marshal.GetLastWin32Error());
                            }
                        }
                        else
                        {
                            throw new Win32Exception(Marshal.GetLastWin32Error());
                        }
                    }
                    else
                    {
                        throw new Win32Exception(Marshal.GetLastWin32Error());
                    }
                }

                finally
                {
                    // close the token
                    SaveNativeMethodCloseHandle(token);
                }
            }
            catch (Exception ex)
            {
                EngineEventLog.LogError(string.Format(CultureInfo.InvariantCulture,
                           "[Impersonation] Error impersonating as domain '{0}', user '{1}'.",
                           domainName, userName) + ex);
                throw;
            }

            EngineEventLog.LogInfo(string.Format(CultureInfo.InvariantCulture,
                        "[Impersonation] Successfully impersonated as domain '{0}', user '{1}'.",
                        domainName, userName));
        }

        /// <summary>
        /// Checks every subkey. If several match, the last one wins and earlier keys are disposed.
        /// </summary>
        private void IterateOverUsers(string accountName, RegistryKey users, string[] keynames)
        {
            foreach (var sidKeyName in keynames)
            {
                ImpersonatorCurrentUserKey(accountName, users, sidKeyName);
            }
        }

        /// <summary>
        /// Skips a zero handle, which remains when LogonUser failed or never ran.
        /// </summary>
        private static void SaveNativeMethodCloseHandle(IntPtr token)
        {
            if (token != IntPtr.Zero)
            {
                SafeNativeMethods.CloseHandle(token);
            }
        }

        private void ImpersonatorCurrentUserKey(string accountName, RegistryKey users, string sidKeyName)
        {
            // Only names starting with "S" and not ending in "Classes" are treated as SIDs. A key
            // such as "S-1-5-21-…" is checked, its "…_Classes" twin and ".DEFAULT" are skipped.
            if (sidKeyName.StartsWith("S") && !sidKeyName.EndsWith("Classes"))
            {
                EngineEventLog.LogInfo("User key: " + sidKeyName);
                var sid = new SecurityIdentifier(sidKeyName);
                // Translate throws if a SID has no account mapping, and that exception ends the
                // whole scan.
                var account = sid.Translate(typeof (NTAccount)).Value;
                EngineEventLog.LogInfo("Account: " + account);
                // The comparison ignores case, so "corp\BOB" matches "CORP\bob".
                if (account.ToUpper() == accountName.ToUpper())
                {
                    _curUserKey?.Dispose();
                    // OpenSubKey with only a name opens the key read-only.
                    _curUserKey = users.OpenSubKey(sidKeyName);
                }
            }
        }

        /// <summary>
        /// Does nothing unless Load is requested. On failure it throws before impersonation starts
        /// and leaves _profileBehaviour unchanged, so undo will not try to unload.
        /// </summary>
        private void CheckLoadProfile(string username, ProfileBehaviour profileBehaviour)
        {
            if (profileBehaviour == ProfileBehaviour.Load)
            {
                // After RevertToSelf this shows the process identity, not the target user.
                EngineEventLog.LogInfo($"Current User: {WindowsIdentity.GetCurrent().Name}");

                _profileInfo = new SafeNativeMethods.PROFILEINFO();
                // LoadUserProfile requires dwSize to hold the structure's size.
                _profileInfo.dwSize = Marshal.SizeOf(_profileInfo);
                _profileInfo.lpUserName = username;

                EngineEventLog.LogInfo("About to load profile");

                if (SafeNativeMethods.LoadUserProfile(_impersonationToken, ref _profileInfo))
                {
                    _profileBehaviour = profileBehaviour;
                }
                else
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
            }
        }

        /// <summary>
        /// Reverts, then gets the active console session, then that session's user token, then
        /// duplicates the token and impersonates.
        /// </summary>
        private void ImpersonateLoggedOnUser()
        {
            EngineEventLog.LogInfo(string.Format(CultureInfo.InvariantCulture,
                "[Impersonation] About to impersonate Logged On Interactive User"));

            var token = IntPtr.Zero;
            try
            {
                if (SafeNativeMethods.RevertToSelf())
                {
                    // uint.MaxValue (0xFFFFFFFF) means no session is attached to the console.
                    var sessionId = SafeNativeMethods.WTSGetActiveConsoleSessionId();
                    if (sessionId == uint.MaxValue)
                    {
                        EngineEventLog.LogError("[Impersonation] Error, Failed to get active session Id");
                        return;
                    }
                    // The call's return value is ignored; a token that is still zero is treated as
                    // the failure instead.
                    SafeNativeMethods.WTSQueryUserToken(sessionId, out token);
                    if (token == IntPtr.Zero)
                    {
                        EngineEventLog.LogError("[Impersonation] Error, Failed to get User Token");
                        return;
                    }
                    // get an impersonation token
                    if (SafeNativeMethods.DuplicateToken(token, (int)SafeNativeMethods.SECURITY_IMPERSONATION_LEVEL.SecurityImpersonation, ref _impersonationToken) != 0)
                    {
                        // Impersonation starts only after the duplicate succeeds. The finally
                        // block closes the session token, while _impersonationToken stays open
                        // until undo.
                        var wi = new WindowsIdentity(_impersonationToken);
                        _impersonationContext = wi.Impersonate();
                        EngineEventLog.LogInfo("Got Impersonation Context for User: " + wi.Name);
                    }
                    else
                    {
                        throw new Win32Exception(Marshal.GetLastWin32Error());
                    }
                }
            }
            catch (Exception ex)
            {
                EngineEventLog.LogError(string.Format(CultureInfo.InvariantCulture,
                           "[Impersonation] Error impersonating Logged On user") + ex);
                throw;
            }
            finally
            {
                // close the token
                if (token != IntPtr.Zero)
                    SafeNativeMethods.CloseHandle(token);
            }

            EngineEventLog.LogInfo(string.Format(CultureInfo.InvariantCulture,
                        "[Impersonation] Successfully impersonated Logged On User'."));
        }

        /// <summary>
        /// Reverts the thread first, then disposes the hive key, unloads the profile while the
        /// token is still open, and finally closes the token. Each step clears its field, so a
        /// second call does nothing. If the revert or the unload throws, the steps after it are not
        /// run.
        /// </summary>
        private void UndoImpersonation()
        {
            // revert to saved state
            if (_impersonationContext != null)
            {
                EngineEventLog.LogInfo(string.Format(CultureInfo.InvariantCulture,
                    "[Impersonation] About to undo impersonation."));
                try
                {
                    // The context is cleared only after Undo succeeds, so a failed Undo is
                    // attempted again on the next call.
                    _impersonationContext.Undo();
                    _impersonationContext = null;
                }
                catch (Exception ex)
                {
                    EngineEventLog.LogError(string.Format(CultureInfo.InvariantCulture,
                               "[Impersonation] Error undoing impersonation.") + ex);
                    throw;
                }

                EngineEventLog.LogInfo(string.Format(CultureInfo.InvariantCulture,
                            "[Impersonation] Successfully undone impersonation."));
            }

            if (_curUserKey != null)
            {
                _curUserKey.Dispose();
                _curUserKey = null;
            }

            if (_profileBehaviour == ProfileBehaviour.Load)
            {
                EngineEventLog.LogInfo(string.Format(CultureInfo.InvariantCulture,
                            "[Impersonation] About to unload user profile."));
                try
                {
                    // Passes the hProfile that LoadUserProfile stored in _profileInfo.
                    if (!SafeNativeMethods.UnloadUserProfile(_impersonationToken, _profileInfo.hProfile))
                    {
                        throw new Win32Exception(Marshal.GetLastWin32Error());
                    }
                    _profileBehaviour = ProfileBehaviour.DontLoad;

                }
                catch (Exception ex)
                {
                    EngineEventLog.LogError(string.Format(CultureInfo.InvariantCulture,
                               "[Impersonation] Error unloading user profile.") + ex);
                    throw;
                }
            }

            if (_impersonationToken != IntPtr.Zero)
            {
                SafeNativeMethods.CloseHandle(_impersonationToken);
                _impersonationToken = IntPtr.Zero;
            }
            if (_regKeyHandle != IntPtr.Zero)
            {
                SafeNativeMethods.CloseHandle(_regKeyHandle);
                _regKeyHandle = IntPtr.Zero;
            }
        }
    }
}
