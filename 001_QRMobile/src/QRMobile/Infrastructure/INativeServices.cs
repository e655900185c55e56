/*
 * Contract to receive theme changes and report the operating system's current theme.
 */
using QRMobile.Styles;

namespace QRMobile.Infrastructure
{
    public interface INativeServices
    {
        void OnThemeChanged(ThemeManager.Theme theme);
        ThemeManager.Theme GetOperatingSystemTheme();
    }
}
