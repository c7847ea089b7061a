using System;
using System.Windows.Input;
using LANTARIAControls.Helpers;

namespace LANTARIACustomBootStrapper.ViewModels
{
    /// <summary>
    /// PAK code page: Next is enabled by a PAK that the readiness service accepts.
    /// </summary>
    public sealed class PAKCodePageViewModel : PageViewModelBase
    {
        public PAKCodePageViewModel(RootViewModel rootViewModel)
            : base(rootViewModel)
        {
            this.CanCancel = true;
            this.CanBack = true;
            this.CanNext = false;
        }

        /// <summary>
        /// Set by the view: validates the PAK now in the page's control.
        /// </summary>
        public Func<bool> ExecuteAction { get; set; }

        /// <summary>
        /// Validates the PAK in the control again (it may have been changed since it was
        /// validated) and goes to the next page only when it is accepted.
        /// </summary>
        public override ICommand NextCommand
        {
            get
            {
                ICommand next = base.NextCommand;

                return new BaseCommand(a =>
                {
                    if (ExecuteAction == null || ExecuteAction())
                    {
                        next.Execute(a);
                    }
                }, a => CanNext);
            }
        }
    }
}
