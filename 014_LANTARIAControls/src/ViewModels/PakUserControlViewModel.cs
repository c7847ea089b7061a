using System;
using System.Windows.Input;
using LANTARIAControls.Helpers;
using LANTARIAReadinessCheck;

namespace LANTARIAControls.ViewModels
{
    /// <summary>
    /// PAK User Control View Model: the five four-character parts of a PAK, validated with the
    /// readiness service.
    /// </summary>
    public class PakUserControlViewModel : ViewModelBase
    {
        #region Delegates

        /// <summary>
        /// Set by the hosting view to store the PAK before it is validated; may be left unset.
        /// </summary>
        public Func<string, bool> SetPakCode = null;

        #endregion

        #region Private Fields

        private string _pak1;

        private string _pak2;

        private string _pak3;

        private string _pak4;

        private string _pak5;

        private string _message;

        #endregion

        #region Public Events

        public event EventHandler<ReadinessCheckArgs> OnPAKValidation;

        #endregion

        #region Commands

        public ICommand ValidatePAKCommand
        {
            get
            {
                return new BaseCommand(a =>
                {
                    CheckPakCode();
                },
                a => { return true; });
            }
        }

        #endregion

        #region Properties

        public string Pak1
        {
            get { return _pak1; }
            set { _pak1 = value; OnPropertyChanged("Pak1"); }
        }

        public string Pak2
        {
            get { return _pak2; }
            set { _pak2 = value; OnPropertyChanged("Pak2"); }
        }

        public string Pak3
        {
            get { return _pak3; }
            set { _pak3 = value; OnPropertyChanged("Pak3"); }
        }

        public string Pak4
        {
            get { return _pak4; }
            set { _pak4 = value; OnPropertyChanged("Pak4"); }
        }

        public string Pak5
        {
            get { return _pak5; }
            set { _pak5 = value; OnPropertyChanged("Pak5"); }
        }

        public string Message
        {
            get { return _message; }
            set { _message = value; OnPropertyChanged("Message"); }
        }

        /// <summary>
        /// The parts joined with dashes, as the PAK is stored and sent.
        /// </summary>
        public string PakCode
        {
            get { return string.Join("-", Pak1, Pak2, Pak3, Pak4, Pak5); }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Splits a stored PAK (parts separated by dashes) into the five boxes; an empty one clears
        /// them.
        /// </summary>
        public void PopulateValues(string pakCode)
        {
            string[] parts = (pakCode ?? string.Empty).Replace(" ", string.Empty).Split('-');

            Pak1 = parts.Length > 0 ? parts[0] : string.Empty;
            Pak2 = parts.Length > 1 ? parts[1] : string.Empty;
            Pak3 = parts.Length > 2 ? parts[2] : string.Empty;
            Pak4 = parts.Length > 3 ? parts[3] : string.Empty;
            Pak5 = parts.Length > 4 ? parts[4] : string.Empty;
        }

        /// <summary>
        /// Stores the PAK through SetPakCode, validates it with the readiness service and raises
        /// OnPAKValidation with the service's answer. Only NormalProcessing counts as valid. A PAK
        /// whose parts are not four characters each is not sent.
        /// </summary>
        public bool CheckPakCode()
        {
            ReadinessCheckArgs args;

            foreach (string part in new[] { Pak1, Pak2, Pak3, Pak4, Pak5 })
            {
                if (part == null || part.Trim().Length != 4)
                {
                    Message = ApplicationController.GetTranslation("ID_PAK_Enter_Valid_Code");

                    return false;
                }
            }

            try
            {
                if (SetPakCode != null)
                {
                    SetPakCode(PakCode);
                }

                ReadinessCheckStatus status = new ReadinessCheckHelper().ReadinessCheckValidate(BindingHelper.GetWs2007Binding(), PakCode);

                bool valid = status.Status && status.ReadinessCheckClientErrorCode == ReadinessCheckClientErrorCode.NormalProcessing;

                Message = valid
                    ? ApplicationController.GetTranslation("ID_PAK_Validation_Successful")
                    : String.Format(ApplicationController.GetTranslation("ID_PAK_Validation_Failed"), status.ReadinessCheckClientErrorCode);

                args = new ReadinessCheckArgs
                {
                    VarificationCode = status.VerificationCode,
                    StatusCode = (int)status.ReadinessCheckClientErrorCode,
                    Message = Message,
                    Status = valid
                };
            }
            catch (Exception ex)
            {
                // The PAK could not be stored: nothing was validated, so no result is raised.
                Message = ex.Message;

                return false;
            }

            OnPAKValidation?.Invoke(this, args);

            return args.Status;
        }

        #endregion
    }
}
