using QRMobile.Infrastructure;
using QRMobile.Themes;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace QRMobile.Styles
{
    /// <summary>
    /// The app's colour theme: the chosen theme's resources are merged into the application's,
    /// so DynamicResource colours follow a change; the choice is kept in Preferences ("Theme").
    /// </summary>
    public static class ThemeManager
    {
        public enum Theme
        {
            Light = 0,
            Dark = 1,
            Auto = 2
        }

        static Theme _current = Theme.Light;
        static ResourceDictionary _applied;

        /// <summary>Set when the theme was changed in settings, to be applied on the next navigation.</summary>
        public static bool IsThemeChanged { get; set; }

        public static Theme ModifiedTheme
        {
            get => _modified;
            set { _modified = value; IsThemeChanged = true; }
        }
        static Theme _modified;

        public static Theme CurrentTheme() => _current;

        public static Theme GetSystemTheme()
            => DependencyService.Get<INativeServices>()?.GetOperatingSystemTheme()
               ?? (Application.Current?.RequestedTheme == OSAppTheme.Dark ? Theme.Dark : Theme.Light);

        /// <summary>Applies the theme kept in Preferences, or the system's when the user follows it.</summary>
        public static void LoadTheme()
        {
            var theme = Preferences.Get("FollowSystemTheme", false) ? GetSystemTheme() : (Theme)Preferences.Get("Theme", 0);
            ChangeTheme(theme, false, false);
        }

        /// <param name="persist">keep the choice in Preferences</param>
        /// <param name="notifyPlatform">tell the platform project (status bar etc.)</param>
        public static void ChangeTheme(Theme theme, bool persist, bool notifyPlatform)
        {
            if (theme == Theme.Auto) theme = GetSystemTheme();
            var resources = Application.Current?.Resources;
            if (resources != null)
            {
                if (_applied != null) resources.MergedDictionaries.Remove(_applied);
                _applied = theme == Theme.Dark ? (ResourceDictionary)new DarkTheme() : new LightTheme();
                resources.MergedDictionaries.Add(_applied);
            }
            _current = theme;
            if (persist) Preferences.Set("Theme", (int)theme);
            if (notifyPlatform) DependencyService.Get<INativeServices>()?.OnThemeChanged(theme);
        }
    }
}
