/*
 * A settings page with theme and notification toggles, backed by a nested view model. The view
 * model loads each setting from Xamarin.Essentials Preferences when it is built and writes all of
 * them back whenever any setter runs. The page creates the view model, binds it, then copies the
 * stored follow-system and dark-theme flags into the two theme switches. The toggle handlers apply
 * a theme through ThemeManager, record it in the view model, and call RefreshProperties so the
 * theme-derived properties notify and the settings are saved.
 */
using Taltevo.CommonTypes;
using Telerik.XamarinForms.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ObvoRio.Infrastructure;
using QRMobile.Helpers;
using System.Collections.Generic;
using System.ComponentModel;
using QRMobile.ViewModels;
using System.Runtime.CompilerServices;
using QRMobile.Styles;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPageBase
    {
        public IList<EnumItem> Themes { get; set; }
        public EnumItem SelectedTheme { get; set; }

        public SettingsPage()
        {
            VM = new SettingsViewModel();
            Themes = new List<EnumItem>(Enum2ItemsSourceConverter2.GetValues(typeof(ThemeManager.Theme)));
            InitializeComponent();
            this.BindingContext = VM;
            // These assignments must come after InitializeComponent, which creates the named
            // switch fields.
            sysThemeSwitch.On = VM.FollowSystemTheme;
            theme.On = VM.IsDarkTheme;
        }

        public class SettingsViewModel : BaseViewModelX
        {
            private ThemeManager.Theme _theme;
            public ThemeManager.Theme Theme 
            { 
                get => _theme;
                set 
                {
                    // ModifiedTheme is updated only on a real change, but SetProperty and the save
                    // below still run when the value is the same.
                    if (_theme != value)
                    {
                        ThemeManager.ModifiedTheme = value;
                    }
                    SetProperty(ref _theme, value);
                    // Every assignment persists all six preferences, even when the value is
                    // unchanged.
                    SaveCommand.Execute(null);
                }
            }
            /// <summary>
            /// This reads ThemeManager rather than _theme, so nothing notifies on its own;
            /// RefreshProperties raises the change for it and CurrentThemeName.
            /// </summary>
            public bool IsDarkTheme => ThemeManager.CurrentTheme() == ThemeManager.Theme.Dark;
            public string CurrentThemeName => ThemeManager.CurrentTheme().ToString();
            private bool _enableCache;
            public bool EnableCache 
            { 
                get => _enableCache;
                set 
                {
                    SetProperty(ref _enableCache, value);
                    SaveCommand.Execute(null);
                }
            }

            public bool _followSystemTheme;
            public bool FollowSystemTheme
            {
                get => _followSystemTheme;
                set
                {
                    SetProperty(ref _followSystemTheme, value);
                    SaveCommand.Execute(null);
                }
            }
            private bool _subjectWiseNotification;
            public bool SubjectWiseNotification
            {
                get => _subjectWiseNotification;
                set
                {
                    SetProperty(ref _subjectWiseNotification, value);
                    SaveCommand.Execute(null);
                }
            }

            private bool _subscriptionWiseNotification;
            public bool SubscriptionWiseNotification
            {
                get => _subscriptionWiseNotification;
                set
                {
                    SetProperty(ref _subscriptionWiseNotification, value);
                    SaveCommand.Execute(null);
                }
            }
            private bool _announcementNotification;
            public bool AnnouncementNotification
            {
                get => _announcementNotification;
                set
                {
                    SetProperty(ref _announcementNotification, value);
                    SaveCommand.Execute(null);
                }
            }

            public SettingsViewModel()
            {
                // The backing fields are assigned directly instead of through the setters, so
                // loading does not trigger a save for each value.
                SaveCommand = new QRDelegateCommand(Save);
                // The theme is stored as an int; the default 0 matches the value the dark switch
                // gives when it is off.
                var t = Preferences.Get("Theme", 0);
                _theme = (ThemeManager.Theme)t;
                _enableCache = Preferences.Get("EnableCache", true);
                _followSystemTheme = Preferences.Get("FollowSystemTheme", false);
                _subjectWiseNotification = Preferences.Get("SubjectWiseNotification", true);
                _subscriptionWiseNotification = Preferences.Get("SubscriptionWiseNotification", true);
                _announcementNotification = Preferences.Get("AnnouncementNotification", true);
            }
            public System.Windows.Input.ICommand SaveCommand { get; set; }
            /// <summary>
            /// The parameter is ignored; all six keys are written each time, whichever one changed.
            /// </summary>
            void Save(object parameter)
            {
                Preferences.Set("Theme", (int)Theme);
                Preferences.Set("EnableCache", EnableCache);
                Preferences.Set("FollowSystemTheme", FollowSystemTheme);
                Preferences.Set("SubjectWiseNotification", SubjectWiseNotification);
                Preferences.Set("SubscriptionWiseNotification", SubscriptionWiseNotification);
                Preferences.Set("AnnouncementNotification", AnnouncementNotification);
            }

            internal void RefreshProperties()
            {
                OnPropertyChanged(nameof(IsDarkTheme));
                OnPropertyChanged(nameof(CurrentThemeName));
                Save(null);
            }
        }

        private SettingsViewModel VM { get; set; }

        /// <summary>
        /// Maps the switch to an enum value: on gives 1 and off gives 0. If that value is already
        /// the current theme, nothing happens.
        /// </summary>
        private void SwitchCell_OnChanged(object sender, ToggledEventArgs e)
        {
            if (sender is SwitchCell sw)
            {
                ThemeManager.Theme theme = (ThemeManager.Theme)(sw.On ? 1 : 0);
                if (theme != ThemeManager.CurrentTheme())
                {
                    // ChangeTheme must run before RefreshProperties, so IsDarkTheme and
                    // CurrentThemeName read the new theme when their change events fire.
                    ThemeManager.ChangeTheme(theme, false, false);
                    VM.Theme = theme;
                    VM.RefreshProperties();
                }
            }
            return;
        }

        /// <summary>
        /// When the switch is on, the system theme is applied. When it is off, the current theme
        /// stays, so the comparison below finds no change.
        /// </summary>
        private void sysThemeSwitch_OnChanged(object sender, ToggledEventArgs e)
        {
            if (sender is SwitchCell sw)
            {
                ThemeManager.Theme theme = ThemeManager.CurrentTheme();
                theme = sw.On ? ThemeManager.GetSystemTheme() : theme;
                if (theme != ThemeManager.CurrentTheme())
                {
                    ThemeManager.ChangeTheme(theme, false, false);
                    VM.Theme = theme;
                    VM.RefreshProperties();
                }
                // This is recorded on every toggle, whether or not the theme changed, and its
                // setter saves again.
                VM.FollowSystemTheme = sw.On;
            }
            return;
        }
    }
}
