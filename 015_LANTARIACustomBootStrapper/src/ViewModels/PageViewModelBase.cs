/*
 * Base for each installer wizard page: it holds the button captions, visibility and enabled flags
 * that a page view binds to, and turns button presses into calls on the shared RootViewModel. Each
 * command records the chosen Actions value on the root view model. Next and Back then navigate
 * through its PageController, while Cancel and Repair hand off to RequestCancel or PlanAction.
 * Captions come from ApplicationController translations at construction. The enabled flags start
 * false, so derived pages must set CanNext, CanBack, CanCancel or CanRepair before the matching
 * buttons become usable. Every property setter raises OnPropertyChanged with the property's name,
 * even when the value is unchanged.
 */
using System;
using LANTARIAControls.Helpers;
using System.Windows.Input;
using LANTARIACustomBootStrapper.Enums;
using LANTARIACustomBootStrapper.ViewModels;
using System.IO;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace LANTARIACustomBootStrapper.ViewModels
{
    /// <summary>
    /// Generic page view model class, holds all the common properties.
    /// </summary>
    public abstract class PageViewModelBase : BootStrapperViewModelBase
    {
        /// <summary>
        /// Navigation and install state live on the root; every command and page move goes through
        /// it.
        /// </summary>
        private readonly RootViewModel _rootViewModel;
        private string _backButtonText;
        private bool _backButtonVisible;
        private bool _canBack;
        private bool _canCancel;
        private bool _canNext;
        private bool _canRepair;
        private string _cancelButtonText;
        private bool _cancelButtonVisible;
        private string _nextButtonText;
        private bool _nextButtonVisible;
        private string _repairButtonText;
        private bool _repairButtonVisible;
        private string _unInstallButtonText;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="rootViewModel"></param>
        protected PageViewModelBase(RootViewModel rootViewModel)
            : base(rootViewModel.Bootstrapper)
        {
            this._rootViewModel = rootViewModel;
            // The caption depends on where Next leads. If the controller's next page is
            // ProgressPage, the button shows the Install translation; otherwise it shows the Next
            // translation. It is computed once here, so it does not follow later changes to
            // NextPage.
            this.NextButtonText = _rootViewModel.PageController.NextPage == Pages.ProgressPage ? ApplicationController.GetTranslation("ID_Bootstrapper_InstallButtonText") : ApplicationController.GetTranslation("ID_Bootstrapper_NextButtonText");
            this.BackButtonText = ApplicationController.GetTranslation("ID_Bootstrapper_BackButtonText");
            this.CancelButtonText = ApplicationController.GetTranslation("ID_Bootstrapper_CancelButtonText");
            this.RepairButtonText = ApplicationController.GetTranslation("ID_Bootstrapper_RepairButtonText");
            this.UnInstallButtonText = ApplicationController.GetTranslation("ID_Bootstrapper_UnInstallButtonText");

            //Set the default button visibility
            this.CancelButtonVisible = true;
            this.BackButtonVisible = true;
            // RepairButtonVisible keeps its default of false, so only pages that set it show
            // Repair.
            this.NextButtonVisible = true;
        }

        /// <summary>
        /// Gets the root view model.
        /// </summary>
        public RootViewModel RootViewModel
        {
            get { return _rootViewModel; }
        }

        /// <summary>
        /// Cancel install command
        /// </summary>
        public virtual System.Windows.Input.ICommand CancelCommand
        {
            get
            {
                // A new command object is built on each property read; its enabled predicate reads
                // CanCancel whenever it is evaluated.
                return new BaseCommand(this2 => {
                    _rootViewModel.Actions = Actions.Cancel;
                    _rootViewModel.InstallationMode = InstallationMode.Cancel;
                    // Actions and InstallationMode are set before RequestCancel is called, so both
                    // already read Cancel during that call.
                    _rootViewModel.RequestCancel(true);
                }, this2 => CanCancel);
            }
        }

        /// <summary>
        /// Advances to next page command
        /// </summary>
        public virtual System.Windows.Input.ICommand NextCommand
        {
            get
            {
                return new BaseCommand(this2 =>
                {
                    _rootViewModel.Actions = Actions.Next;

                    // Reads OEPROGRAM straight from the engine rather than through
                    // ReadVariableFromBundle, so no logging or empty-string fallback applies. When
                    // the value contains the marker text, that text is appended without a newline
                    // to h2wLog.txt under C:\Temp, and the folder is created first if absent.
                    if (_rootViewModel.Bootstrapper.Engine.StringVariables["OEPROGRAM"].Contains("LORNEREN2WHEELER"))
                    {
                        if (!Directory.Exists("C:\\Temp"))
                        {
                            Directory.CreateDirectory("C:\\Temp");
                        }
                        File.AppendAllText("C:\\Temp\\h2wLog.txt","LORNEREN2WHEELER");
                    }
                    // Next is hidden on the current page before moving on; NextPage then sets
                    // Actions to Next again and switches to the controller's next page.
                    NextButtonVisible = false;
                    NextPage();
                }, this2 => CanNext);
            }
        }

        /// <summary>
        /// Goes back to previous page command
        /// </summary>
        public virtual System.Windows.Input.ICommand BackCommand
        {
            get
            {
                return new BaseCommand(this2 =>
                {
                    _rootViewModel.Actions = Actions.Back;

                    // Same OEPROGRAM check and file append as NextCommand, done before going back.
                    if (_rootViewModel.Bootstrapper.Engine.StringVariables["OEPROGRAM"].Contains("LORNEREN2WHEELER"))
                    {
                        if (!Directory.Exists("C:\\Temp"))
                        {
                            Directory.CreateDirectory("C:\\Temp");
                        }
                        File.AppendAllText("C:\\Temp\\h2wLog.txt", "LORNEREN2WHEELER");
                    }
                    PreviousPage();
                }, this2 => CanBack);
            }
        }

        /// <summary>
        /// Repair application command
        /// </summary>
        public ICommand RepairCommand
        {
            get
            {
                return new BaseCommand(x =>
                {
                    // Unlike Next and Back, Repair does not change pages here; it sets Repair mode
                    // and asks the root to plan LaunchAction.Repair.
                    _rootViewModel.Actions = Actions.Repair;
                    _rootViewModel.InstallationMode = InstallationMode.Repair;
                    _rootViewModel.PlanAction(LaunchAction.Repair);
                }, x => CanRepair);
            }
        }

        /// <summary>
        /// Cancel content
        /// </summary>
        public string CancelButtonText
        {
            get { return _cancelButtonText; }
            set
            {
                _cancelButtonText = value;
                OnPropertyChanged("CancelButtonText");
            }
        }

        /// <summary>
        /// Next button content
        /// </summary>
        public string NextButtonText
        {
            get { return _nextButtonText; }
            set
            {
                _nextButtonText = value;
                OnPropertyChanged("NextButtonText");
            }
        }

        /// <summary>
        /// Repair button content
        /// </summary>
        public string RepairButtonText
        {
            get { return _repairButtonText; }
            set
            {
                _repairButtonText = value;
                OnPropertyChanged("RepairButtonText");
            }
        }

        /// <summary>
        /// Gets or sets UnInstall button text
        /// </summary>
        public string UnInstallButtonText
        {
            get { return _unInstallButtonText; }
            set
            {
                _unInstallButtonText = value;
                OnPropertyChanged("UnInstallButtonText");
            }
        }

        public string BackButtonText
        {
            get { return _backButtonText; }
            set
            {
                _backButtonText = value;
                OnPropertyChanged("BackButtonText");
            }
        }

        /// <summary>
        /// Flag to enable or disable the cancel button
        /// </summary>
        public virtual bool CanCancel
        {
            // Read by CancelCommand's predicate; false by default, so Cancel stays disabled until
            // a page sets it.
            get { return _canCancel; }
            set
            {
                _canCancel = value;
                OnPropertyChanged("CanCancel");
            }
        }

        /// <summary>
        /// Flag to enable or disable the back button
        /// </summary>
        public virtual bool CanBack
        {
            get { return _canBack; }
            set
            {
                _canBack = value;
                OnPropertyChanged("CanBack");
            }
        }

        /// <summary>
        /// Flag to enable or disable the next button
        /// </summary>
        public virtual bool CanNext
        {
            get { return _canNext; }
            set
            {
                _canNext = value;
                OnPropertyChanged("CanNext");
            }
        }

        /// <summary>
        /// Only RepairCommand's predicate reads this flag, and unlike CanCancel, CanBack and
        /// CanNext it is not virtual.
        /// </summary>
        public bool CanRepair
        {
            get { return _canRepair; }
            set
            {
                _canRepair = value;
                OnPropertyChanged("CanRepair");
            }
        }

        public bool CancelButtonVisible
        {
            get { return _cancelButtonVisible; }
            set
            {
                _cancelButtonVisible = value;
                OnPropertyChanged("CancelButtonVisible");
            }
        }

        public bool NextButtonVisible
        {
            get { return _nextButtonVisible; }
            set
            {
                _nextButtonVisible = value;
                OnPropertyChanged("NextButtonVisible");
            }
        }

        public bool BackButtonVisible
        {
            get { return _backButtonVisible; }
            set
            {
                _backButtonVisible = value;
                OnPropertyChanged("BackButtonVisible");
            }
        }

        public bool RepairButtonVisible
        {
            get { return _repairButtonVisible; }
            set
            {
                _repairButtonVisible = value;
                OnPropertyChanged("RepairButtonVisible");
            }
        }

        /// <summary>
        /// Moves forward to whatever page the PageController reports as next, tagging the switch as
        /// PageAction.Next.
        /// </summary>
        private void NextPage()
        {
            _rootViewModel.Actions = Actions.Next;
            _rootViewModel.SetCurrentPage(_rootViewModel.PageController.NextPage,
                PageAction.Next);
        }

        private void PreviousPage()
        {
            // When there is no earlier page (None) or the earlier page is ProgressPage, a cancel
            // is requested first. SetCurrentPage is still called afterwards with that previous
            // page, for example None, so the root receives both the cancel request and the page
            // switch.
            if (_rootViewModel.PageController.PreviousPage ==
                Pages.None || _rootViewModel.PageController.PreviousPage == Pages.ProgressPage)
            {
                _rootViewModel.RequestCancel(true);
            }
            _rootViewModel.Actions = Actions.Back;
            _rootViewModel.SetCurrentPage(_rootViewModel.PageController.PreviousPage,
                PageAction.Previous);
        }
    }
}
