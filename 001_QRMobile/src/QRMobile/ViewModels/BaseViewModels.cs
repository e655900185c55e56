using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace QRMobile.ViewModels
{
    /// <summary>Change notification alone, for the form models that the pages' data forms edit.</summary>
    public class BaseViewModelBare : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "")
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;
            backingStore = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        public void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>The app's view model base for the pages' own view models.</summary>
    public class BaseViewModelX : ObvoRio.ViewModels.BaseViewModel
    {
        public QRModels.ViewModels.IDevice Device => Plugins?.Device;
    }
}
