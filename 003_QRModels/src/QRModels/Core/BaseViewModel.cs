/*
 * Provides the property-change plumbing for the view models that derive from it, and their route
 * to the app's plugins: the plugin factory first, then the service provider. The services, crypto,
 * cache and logger shortcuts all go through Plugins and are null while neither source gives a
 * plugin. QRDelegateCommand runs a delegate as an ICommand, and listeners are told to requery only
 * when RaiseCanExecuteChanged is called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using ObvoRio.Services;
using QRModels.Infrastructure;
using QRModels.ViewModels;

namespace ObvoRio.ViewModels
{
    /// <summary>Base of the app's view models: change notification and the app's plugins and services.</summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        bool _isBusy;
        string _title;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Resolved again on every read, not stored. JsonIgnore keeps this and the other shortcuts
        /// out of serialized view models.
        /// </summary>
        [JsonIgnore]
        public IQRPlugins Plugins => QR.PluginFactory?.GetPlugin() ?? QR.ServiceProvider?.GetService(typeof(IQRPlugins)) as IQRPlugins;

        [JsonIgnore]
        public IDataServices Services => Plugins?.Services;

        [JsonIgnore]
        public QRModels.Interfaces.ICrypto Crypto => Plugins?.Crypto;

        [JsonIgnore]
        public QRModels.Interfaces.IContentCacheService ContentCache => Plugins?.ContentCache;

        [JsonIgnore]
        public ILoggingService Logger => Plugins?.Logger;

        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value); }
        }

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "", Action onChanged = null)
        {
            // A property named Model raises a change even when it is set to the same value, so
            // reassigning the model refreshes its bindings. Every other property raises only on a
            // real change.
            if (EqualityComparer<T>.Default.Equals(backingStore, value) && propertyName != "Model")
                return false;
            backingStore = value;
            // onChanged runs after the field is stored but before PropertyChanged, so handlers
            // already see any side effects it makes.
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        public void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// An empty hook for subclasses to override.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}

namespace ObvoRio.Infrastructure
{
    /// <summary>An ICommand that runs an action with the command parameter.</summary>
    public class QRDelegateCommand : System.Windows.Input.ICommand
    {
        readonly Action<object> _execute;
        readonly Func<object, bool> _canExecute;

        public QRDelegateCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// With no predicate the command can always run.
        /// </summary>
        public bool CanExecute(object parameter) => _canExecute?.Invoke(parameter) ?? true;

        /// <summary>
        /// A null action makes Execute do nothing.
        /// </summary>
        public void Execute(object parameter) => _execute?.Invoke(parameter);

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}
