// Stand-in for Xamarin.Forms (the UI framework and its renderer, not rebuilt): the Android platform-specifics the XAML names.
namespace Xamarin.Forms.PlatformConfiguration.AndroidSpecific
{
    public static class VisualElement
    {
        public static readonly BindableProperty ElevationProperty = BindableProperty.CreateAttached("Elevation", typeof(float?), typeof(VisualElement), null);
        public static float? GetElevation(Xamarin.Forms.VisualElement element) => (float?)element.GetValue(ElevationProperty);
        public static void SetElevation(Xamarin.Forms.VisualElement element, float? value) => element.SetValue(ElevationProperty, value);
    }
}
