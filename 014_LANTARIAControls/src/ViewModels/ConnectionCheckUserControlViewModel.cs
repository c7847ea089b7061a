/*
 * Loads proxy settings into bindable properties, checks the user's proxy input, saves it back and
 * runs a connection test against the core web service. Initialize runs from the constructor and
 * takes a working copy and a restore snapshot of the settings. PopulateValues then pushes the
 * working copy into the properties and, through the delegate fields, into the hosting view. The
 * check command reads the password from the view, validates the input and calls Connect. Connect
 * saves the settings, runs the test and reports the outcome through Message, the two status flags
 * and the OnConnectionCheck event. The hosting view supplies behaviour by assigning the public
 * delegate fields, and each one is skipped while it is null.
 */
using System;
using System.Windows;
using System.Windows.Input;
using LANTARIAControls.Helpers;
using LANTARIAReadinessCheck;

namespace LANTARIAControls.ViewModels
{
    /// <summary>
    /// Connection Check User Control View Model 
    /// </summary>
    public class ConnectionCheckUserControlViewModel : ViewModelBase
    {
        #region Delegates

        /// <summary>
        /// Supplies the current password from the view. It is read at the start of each connection
        /// check, and this is the only place where Password gets its value.
        /// </summary>
        public Func<string> GetPassword = null;

        /// <summary>
        /// Receives the stored password when PopulateValues loads settings that use authentication.
        /// Its return value is ignored.
        /// </summary>
        public Func<string, bool> SetPassword = null;

        /// <summary>
        /// When set, it replaces LANTARIAProxyManagement as the source of settings. Note that Initialize
        /// runs in the constructor, before any caller can assign it.
        /// </summary>
        public Func<ProxySettings> GetProxy = null;

        /// <summary>
        /// Called first on every connection check, before the password is read. Its return value is
        /// ignored.
        /// </summary>
        public Func<bool> OnConnectionClick = null;

        /// <summary>
        /// Invoked on every assignment of AutoProxy, whether the value is true or false, so the
        /// view can update its own controls.
        /// </summary>
        public Func<bool> SetAutoProxy = null;

        /// <summary>
        /// Invoked on every assignment of ManualProxy, whether the value is true or false.
        /// </summary>
        public Func<bool> SetManualProxy = null;

        /// <summary>
        /// SaveSettings passes the working settings object itself to this delegate, before the
        /// settings are stored through LANTARIAProxyManagement.
        /// </summary>
        public Func<ProxySettings, bool> SetProxy = null;

        #endregion

        #region Private Fields

        private string _address;

        private string _addressText;

        private string _autoDetectText;

        private bool _autoProxy;

        private string _checkConnectionText;

        private bool _connectedSucessfully;

        private bool _connectionError;

        private bool _enableProxyAuthentication;

        private string _enableProxyAuthenticationText;

        private bool _manualProxy;

        private string _message;

        /// <summary>
        /// Clone of the settings taken in Initialize. RestoreSettingCommand rebuilds the working
        /// copy from it.
        /// </summary>
        private ProxySettings _originalProxySettings;

        private string _password;

        private string _passwordText;

        private string _port;

        private string _portText;

        private bool _proxyAuthentication;

        private string _proxyInfoText;

        /// <summary>
        /// Working settings that PopulateValues reads and SaveSettings overwrites from the
        /// properties.
        /// </summary>
        private ProxySettings _proxySettings;

        private string _restoreOldSettingText;

        private string _serverConnectionText;
        
        private string _useProxyServerText;

        private string _userName;

        private string _userNameText;

        /// <summary>
        /// Stays true until the first Connect call, which shows a guide message box once per
        /// instance.
        /// </summary>
        private bool _firstTest = true;
        #endregion

        #region Public Events

        /// <summary>
        /// Raised at the end of every Connect call, whether it ends in success, failure or an
        /// exception. It carries the message shown and whether the test passed.
        /// </summary>
        public event EventHandler<ConnectionCheckArgs> OnConnectionCheck;

        #endregion

        #region Constructor

        public ConnectionCheckUserControlViewModel()
        {
            // Settings are loaded here, but the bound properties stay empty until PopulateValues
            // is called.
            Initialize();
        }

        #endregion

        #region Commands

        public ICommand CheckServerConnectionCommand
        {
            get
            {
                // Each read of this property builds a new command that can always execute.
                return new BaseCommand(a =>
                {
                    Message = string.Empty;

                    if (OnConnectionClick != null)
                    {
                        OnConnectionClick();
                    }

                    //Invoke a delegate to see if we can get a password from our User Control
                    if (GetPassword != null)
                    {
                        // Read before ValidateUi, which rejects an empty Password when
                        // authentication is enabled.
                        Password = GetPassword();
                    }

                    // When the check fails, ValidateUi has already put the reason in Message, so
                    // no test runs and no event is raised.
                    if (!ValidateUi())
                    {
                        return;
                    }

                    Connect();
                },
                a => { return true; });
            }
        }

        public ICommand RestoreSettingCommand
        {
            get
            {
                return new BaseCommand(a =>
                {
                    SetRestore();
                },
                a => { return true; });
            }
        }

        public ICommand AutoDetectCommand
        {
            get
            {
                return new BaseCommand(a =>
                {
                    SetAutoDetect();
                },
                a => { return true; });
            }
        }

        public ICommand UseProxyCommand
        {
            get
            {
                return new BaseCommand(a =>
                {
                    SetProxyDetect();
                },
                a => { return true; });
            }
        }

        public ICommand UseProxyAuthenticationCommand
        {
            get
            {
                return new BaseCommand(a =>
                {
                    SetProxyAuthentication();
                },
                a => { return true; });
            }
        }

        #endregion

        #region Properties

        public bool AutoProxy
        {
            get { return _autoProxy; }
            set
            {
                _autoProxy = value;

                OnPropertyChanged("AutoProxy");
                
                // The callback runs even when the value is false. So whichever of AutoProxy and
                // ManualProxy is set last decides which radio button the view leaves checked.
                if (SetAutoProxy != null)
                {
                    SetAutoProxy();
                }
            }
        }

        public bool ManualProxy
        {
            get { return _manualProxy; }
            set
            {
                _manualProxy = value;

                OnPropertyChanged("ManualProxy");
                
                if (SetManualProxy != null)
                {
                    SetManualProxy();
                }
            }
        }

        public bool ProxyAuthentication
        {
            get { return _proxyAuthentication; }
            set
            {
                _proxyAuthentication = value;

                // Mirrors the toggle into EnableProxyAuthentication, which is the value that
                // ValidateUi and SaveSettings read.
                this.EnableProxyAuthentication = value;

                OnPropertyChanged("ProxyAuthentication");
            }
        }
        public bool EnableProxyAuthentication
        {
            get { return _enableProxyAuthentication; }
            set
            {
                _enableProxyAuthentication = value;

                OnPropertyChanged("EnableProxyAuthentication");
            }
        }

        public string Address
        {
            get { return _address; }
            set
            {
                _address = value;

                OnPropertyChanged("Address");
            }
        }

        public string Port
        {
            get { return _port; }
            set
            {
                _port = value;

                OnPropertyChanged("Port");
            }
        }

        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;

                OnPropertyChanged("UserName");
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;

                OnPropertyChanged("Password");
            }
        }

        public bool ConnectedSucessfully
        {
            get { return _connectedSucessfully; }
            set
            {
                _connectedSucessfully = value;
                // Clears the error field directly, without a change notification for
                // ConnectionError. Because each setter clears the other field, the two flags are
                // never both true.
                _connectionError = false;

                OnPropertyChanged("ConnectedSucessfully");
            }
        }

        public bool ConnectionError
        {
            get { return _connectionError; }
            set
            {
                _connectionError = value;
                // Clears the success field directly, without raising a notification for
                // ConnectedSucessfully.
                _connectedSucessfully = false;
                OnPropertyChanged("ConnectionError");
            }
        }

        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;

                OnPropertyChanged("Message");

            }
        }

        #endregion

        #region Culture Properties

        public string ProxyInfoText
        {
            get { return _proxyInfoText; }
            set
            {
                _proxyInfoText = value;

                OnPropertyChanged("ProxyInfoText");
            }
        }

        public string ServerConnectionText
        {
            get { return _serverConnectionText; }
            set
            {
                _serverConnectionText = value;

                OnPropertyChanged("ServerConnectionText");
            }
        }

        public string AutoDetectText
        {
            get { return _autoDetectText; }
            set
            {
                _autoDetectText = value;

                OnPropertyChanged("AutoDetectText");
            }
        }

        public string UseProxyServerText
        {
            get { return _useProxyServerText; }
            set
            {
                _useProxyServerText = value;

                OnPropertyChanged("UseProxyServerText");
            }
        }

        public string CheckConnectionText
        {
            get { return _checkConnectionText; }
            set
            {
                _checkConnectionText = value;

                OnPropertyChanged("CheckConnectionText");
            }
        }

        public string RestoreOldSettingText
        {
            get { return _restoreOldSettingText; }
            set
            {
                _restoreOldSettingText = value;

                OnPropertyChanged("RestoreOldSettingText");
            }
        }

        public string EnableProxyAuthenticationText
        {
            get { return _enableProxyAuthenticationText; }
            set
            {
                _enableProxyAuthenticationText = value;

                OnPropertyChanged("EnableProxyAuthenticationText");
            }
        }

        public string AddressText
        {
            get { return _addressText; }
            set
            {
                _addressText = value;

                OnPropertyChanged("AddressText");
            }
        }

        public string PortText
        {
            get { return _portText; }
            set
            {
                _portText = value;

                OnPropertyChanged("PortText");
            }
        }

        public string UserNameText
        {
            get { return _userNameText; }
            set
            {
                _userNameText = value;

                OnPropertyChanged("UserNameText");
            }
        }

        public string PasswordText
        {
            get { return _passwordText; }
            set
            {
                _passwordText = value;

                OnPropertyChanged("PasswordText");
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Calling this again after GetProxy is assigned reloads both the working copy and the
        /// snapshot from that delegate. PopulateValues must then be called to show the reloaded
        /// values.
        /// </summary>
        public void Initialize()
        {
            //Get our proxy settings
            this._proxySettings = GetProxy != null ? GetProxy() : LANTARIAProxyManagement.GetCurrentSettings();

            //Get our orignal settings
            _originalProxySettings = _proxySettings == null ? null : (ProxySettings)_proxySettings.Clone();

            // Clone is skipped when _proxySettings is null, so a null value returns early here.
            // When it does return early, the culture texts stay unset.
            if (_proxySettings == null)
            {
                return;
            }

            //Populate all text
            SetCultureText();
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// ManualProxy is cleared first and AutoProxy is set last, so the auto callback is the last
        /// view callback to run.
        /// </summary>
        private void SetAutoDetect()
        {
            ManualProxy = false;
            AutoProxy = true;
        }

        /// <summary>
        /// Same order as SetAutoDetect, reversed, so the manual callback runs last.
        /// </summary>
        private void SetProxyDetect()
        {
            AutoProxy = false;
            ManualProxy = true;
        }

        private void SetProxyAuthentication()
        {
            // Each call flips the value, which also updates EnableProxyAuthentication through the
            // setter.
            ProxyAuthentication = !ProxyAuthentication;
        }

        /// <summary>
        /// Expects Initialize to have found settings, because the snapshot is cloned here.
        /// </summary>
        private void SetRestore()
        {
            // Takes a copy of the original clone, so a later SaveSettings leaves the original
            // snapshot untouched.
            this._proxySettings = (ProxySettings)_originalProxySettings.Clone();
            
            PopulateValues();
        }

        /// <summary>
        /// Fills every label from translation keys through ApplicationController. It runs only from
        /// Initialize, and only when settings were found.
        /// </summary>
        private void SetCultureText()
        {
            ProxyInfoText = ApplicationController.GetTranslation("ID_GroupBox_ProxyInformation");

            ServerConnectionText = ApplicationController.GetTranslation("ID_GroupBox_ServerConnection");

            AutoDetectText = ApplicationController.GetTranslation("ID_CheckBox_Auto_Detect_IE_Proxy_Settings");

            UseProxyServerText = ApplicationController.GetTranslation("ID_CheckBox_Proxy_Server");

            CheckConnectionText = ApplicationController.GetTranslation("ID_Button_Test_Server_Connection");

            RestoreOldSettingText = ApplicationController.GetTranslation("ID_Button_Restore_Current_Settings");

            EnableProxyAuthenticationText = ApplicationController.GetTranslation("ID_CheckBox_Enable_Proxy_Authentication");

            AddressText = ApplicationController.GetTranslation("ID_Label_Address");

            PortText = ApplicationController.GetTranslation("ID_Label_Port");

            UserNameText = ApplicationController.GetTranslation("ID_Label_UserName");

            PasswordText = ApplicationController.GetTranslation("ID_Label_Password");
        }

        /// <summary>
        /// Checks run only in manual mode and stop at the first failure, leaving that failure's
        /// translated text in Message. For example, a Port of "8080" passes the number check, while
        /// "80a" fails with the second port message. The user name is checked before the password,
        /// and both are checked only when EnableProxyAuthentication is set. In auto mode Message is
        /// cleared and the input is accepted.
        /// </summary>
        private bool ValidateUi()
        {
            if (ManualProxy)
            {
                if (string.IsNullOrEmpty(Address))
                {
                    Message = ApplicationController.GetTranslation("ID_Connection_Proxy_Address_msg1");

                    return false;
                }

                if (string.IsNullOrEmpty(Port))
                {
                    Message = ApplicationController.GetTranslation("ID_Connection_Proxy_Port_msg1") + "\n";

                    return false;
                }
                else
                {
                    int tmpPort;

                    if (!int.TryParse(Port, out tmpPort))
                    {
                        Message = ApplicationController.GetTranslation("ID_Connection_Proxy_Port_msg2") + "\n";

                        return false;
                    }
                }

                if (EnableProxyAuthentication)
                {
                    if (string.IsNullOrEmpty(UserName))
                    {
                        Message = ApplicationController.GetTranslation("ID_Connection_Proxy_Auth_UserName") + "\n";

                        return false;
                    }

                    if (string.IsNullOrEmpty(Password))
                    {
                        Message = ApplicationController.GetTranslation("ID_Connection_Proxy_Auth_Password") + "\n";

                        return false;
                    }
                }
            }
            else
            {
                Message = string.Empty;
            }

            return true;
        }

        /// <summary>
        /// Pushes _proxySettings into the properties and, through the callbacks, into the view, so
        /// it expects Initialize to have set _proxySettings. The hosting view must call it after
        /// assigning its delegates, because SetPassword and the radio-button callbacks are skipped
        /// while they are null. When UseProxy is false, only auto mode is selected, and Address,
        /// Port and the credentials keep their previous values.
        /// </summary>
        public void PopulateValues()
        {
            //Get our proxy settings
            if (this._proxySettings.UseProxy)
            {
                //Set Proxy
                SetProxyDetect();

                Address = _proxySettings.ProxyAddress;
                // Port is turned into text with the invariant culture, so the result does not
                // depend on the user's locale.
                Port = _proxySettings.ProxyPort.ToString(System.Globalization.CultureInfo.InvariantCulture);

                if (_proxySettings.UseAuthentication)
                {
                    //Set Proxy authentication
                    EnableProxyAuthentication = ProxyAuthentication = true;

                    UserName = _proxySettings.AuthUsername;

                    if (SetPassword != null)
                    {
                        SetPassword(_proxySettings.AuthPassword);
                    }
                }
            }
            else
            {
                //Auto Set
                SetAutoDetect();
            }
        }

        /// <summary>
        /// Any exception, including one thrown by SaveSettings, ends up in the catch. The catch
        /// shows the exception text and raises the event with IsConnected false, but leaves both
        /// status flags as they were.
        /// </summary>
        private void Connect()
        {
            if (_firstTest)
            {
                MessageBox.Show(ApplicationController.GetTranslation("ID_Connection_Test_Guide_Msg1"));
                _firstTest = false;
            }

            try
            {
                SaveSettings();

                Message = ApplicationController.GetTranslation("ID_Connection_Checking_Connectivity");

                ReadinessCheckClientErrorCode readinessCheckClientErrorCode;

                // When GetProxy is assigned, the test uses a binding built from the settings that
                // delegate returns, plus the SSL flag from AppSettings. Otherwise the client's
                // parameterless test is used.
                if (GetProxy != null)
                {
                    ProxySettings proxySettings = GetProxy();
                    readinessCheckClientErrorCode = ReadinessCheckClient.TestLantariaCoreWebServiceConnection(BindingHelper.GetWs2007Binding(LANTARIAReadinessCheck.AppSettings.HttpSSLEnabled, proxySettings.UseProxy, proxySettings.ProxyAddress, proxySettings.ProxyPort, proxySettings.UseAuthentication, proxySettings.AuthUsername, proxySettings.AuthPassword));
                }
                else
                {
                    readinessCheckClientErrorCode = ReadinessCheckClient.TestLantariaCoreWebServiceConnection();
                }

                if (readinessCheckClientErrorCode == ReadinessCheckClientErrorCode.Success)
                {
                    // ConnectionError is cleared before ConnectedSucessfully is set, so the
                    // success flag is the one that ends up true.
                    ConnectionError = false;

                    ConnectedSucessfully = true;

                    LantariaRegistryHelper.ClearProxyData(false);

                    Message = ApplicationController.GetTranslation("ID_Connection_Check_Successful");

                    ConnectionCheckArgs args = new ConnectionCheckArgs { Message = Message, IsConnected = true };

                    RaiseOnConnectionCheck(args);
                }
                else
                {
                    // Here the error flag is set last, so it ends up true and the success flag
                    // false.
                    ConnectedSucessfully = false;

                    ConnectionError = true;

                    // The error code value is the only argument formatted into the translated
                    // failure text.
                    Message = String.Format(ApplicationController.GetTranslation("ID_Connection_Check_Failed"), readinessCheckClientErrorCode);

                    ConnectionCheckArgs args = new ConnectionCheckArgs { Message = Message, IsConnected = false };

                    // On failure the event is raised before ClearProxyData runs, while on success
                    // ClearProxyData runs first.
                    RaiseOnConnectionCheck(args);

                    LantariaRegistryHelper.ClearProxyData(true);
                }
            }
            catch (Exception ex)
            {
                Message = ex.Message;

                ConnectionCheckArgs args = new ConnectionCheckArgs { Message = Message, IsConnected = false };

                RaiseOnConnectionCheck(args);
            }
        }

        /// <summary>
        /// UseProxy follows ManualProxy. Address and port are copied only in manual mode, and the
        /// credentials only when authentication is enabled, so otherwise the earlier values stay in
        /// _proxySettings.
        /// </summary>
        private void SaveSettings()
        {
            _proxySettings.UseProxy = ManualProxy;

            _proxySettings.UseAuthentication = EnableProxyAuthentication;

            if (ManualProxy)
            {
                _proxySettings.ProxyAddress = Address;

                _proxySettings.ProxyPort = Port;
            }

            if (EnableProxyAuthentication)
            {
                _proxySettings.AuthUsername = UserName;

                _proxySettings.AuthPassword = Password;
            }

            if (SetProxy != null)
            {
                SetProxy(_proxySettings);
            }

            // A short pause before storing the settings through LANTARIAProxyManagement. Any failure is
            // shown in a message box, and Connect still carries on with the test.
            System.Threading.Thread.Sleep(100);

            if (!LANTARIAProxyManagement.SetCurrentSettings(_proxySettings))
            {
                // The box text joins the translated heading with LANTARIAProxyManagement.Message
                // and StackTrace, separated by blank lines.
                MessageBox.Show(String.Format(ApplicationController.GetTranslation("ID_Connection_Settings_Errors") + "\n\n{0}\n\n{1}", LANTARIAProxyManagement.Message, LANTARIAProxyManagement.StackTrace));
            }
        }

        private void RaiseOnConnectionCheck(ConnectionCheckArgs e)
        {
            // Does nothing when no handler is attached.
            if (OnConnectionCheck != null)
            {
                OnConnectionCheck(this, e);
            }
        }
        #endregion
    }

    /// <summary>
    /// Connection Check Arguments
    /// </summary>
    public class ConnectionCheckArgs : EventArgs
    {
        #region Properites

        /// <summary>
        /// The same text that Connect leaves in the view model's Message.
        /// </summary>
        public string Message
        {
            get;
            set;
        }

        /// <summary>
        /// True only after a successful service test.
        /// </summary>
        public bool IsConnected
        {
            get;
            set;
        }

        #endregion

    }
}
