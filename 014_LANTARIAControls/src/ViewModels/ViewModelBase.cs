using System.ComponentModel;

namespace LANTARIAControls.ViewModels
{
    /// <summary>
    /// Base of the controls' and the installer's view models: raises PropertyChanged for the views'
    /// bindings.
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
