/*
 * Builds the shell's flyout header in code as a fixed three-row grid: a logo, a title with a bound
 * version line, and a bottom row shared by a busy indicator and two account buttons. Every bound
 * value (AppVersion, IsBusy, CanSignIn, LoginName) resolves against whatever binding context the
 * header inherits. Theme-dependent colors and the icon font come from GetResource, which checks
 * the shell's own resources before the application's. LoadFlyoutHeader returns the finished grid
 * for the caller to attach.
 */
namespace QRMobile
{
    using System.Diagnostics.CodeAnalysis;
    using QRMobile.CustomControls;
    using Serilog;
    using Telerik.XamarinForms.Input;
    using Telerik.XamarinForms.Primitives;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UWPAppShell : Shell
    {
        private Grid LoadFlyoutHeader()
        {
            // The 200 height matches the sum of the three fixed rows below (80 + 50 + 70).
            var header = new Grid
            {
                HeightRequest = 200d,
                RowSpacing = 0d
            };
            header.RowDefinitions.Add(new RowDefinition { Height = new GridLength(80) });
            header.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            header.RowDefinitions.Add(new RowDefinition { Height = new GridLength(70) });
            // SetOnAppTheme keeps both colors and switches between them when the system theme
            // changes, so the background follows light or dark mode without extra code.
            header.SetOnAppTheme<object>(
                VisualElement.BackgroundColorProperty,
                GetResource("LightNavigationPrimary"),
                GetResource("DarkNavigationPrimary"));

            var logo = new Image
            {
                Aspect = Aspect.AspectFit,
                WidthRequest = 75d,
                Margin = new Thickness(10d),
                HeightRequest = 75d,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Source = "app_logo.png",
                Opacity = 0.9
            };
            Grid.SetRow(logo, 0);
            header.Children.Add(logo);

            var titleLayout = new StackLayout();
            Grid.SetRow(titleLayout, 1);

            var titleLabel = new Label
            {
                Text = "SPWF",
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold | FontAttributes.Italic,
                FontSize = 20d,
                LineBreakMode = LineBreakMode.WordWrap,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            titleLayout.Children.Add(titleLabel);

            var versionLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Color.White
            };
            // The format string wraps the bound value, so an AppVersion of "1.2.0" shows as "Ver
            // 1.2.0".
            versionLabel.SetBinding(Label.TextProperty, new Binding("AppVersion", stringFormat: "Ver {0}"));
            titleLayout.Children.Add(versionLabel);

            header.Children.Add(titleLayout);

            var busyIndicator = new RadBusyIndicator
            {
                AnimationType = AnimationType.Animation7,
                AnimationContentColor = Color.Orange,
                AnimationContentHeightRequest = 50d,
                AnimationContentWidthRequest = 50d
            };
            // IsBusy drives both the animation and the visibility, so the spinner only appears
            // while it is actually animating.
            busyIndicator.SetBinding(RadBusyIndicator.IsBusyProperty, new Binding("IsBusy"));
            busyIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy"));
            Grid.SetRow(busyIndicator, 2);
            header.Children.Add(busyIndicator);

            var btnSignIn = new RadButton
            {
                StyleId = "btnSignIn",
                Text = "Sign In",
                AutomationId = "account",
                Padding = new Thickness(5d),
                Margin = new Thickness(20d),
                Opacity = 0.8,
                FontAttributes = FontAttributes.Bold | FontAttributes.Italic,
                FontSize = 16d,
                CornerRadius = 8,
                ImageSource = CreateAccountIcon()
            };
            // The sign-in button, the busy indicator and the account button all sit in row 2; each
            // one's visibility comes from its own binding, and any that are visible at once are
            // drawn on top of each other in the order they were added.
            Grid.SetRow(btnSignIn, 2);
            btnSignIn.SetBinding(VisualElement.IsVisibleProperty, new Binding("CanSignIn"));
            btnSignIn.Clicked += btnAccount_Clicked;
            btnSignIn.SetOnAppTheme<object>(
                VisualElement.BackgroundColorProperty,
                GetResource("LightNavigationPrimary"),
                GetResource("DarkNavigationPrimary"));
            btnSignIn.SetOnAppTheme<object>(
                Button.TextColorProperty,
                GetResource("LightDefaultButtonTextColor"),
                GetResource("DarkDefaultButtonTextColor"));
            header.Children.Add(btnSignIn);

            var btnAccount = new RadButton
            {
                StyleId = "btnAccount",
                Padding = new Thickness(5d),
                Margin = new Thickness(20d),
                Opacity = 0.8,
                FontAttributes = FontAttributes.Bold | FontAttributes.Italic,
                FontSize = 16d,
                CornerRadius = 8,
                TextColor = Color.White,
                ImageSource = CreateAccountIcon()
            };
            // When LoginName cannot be resolved, for example before a binding context is set, the
            // fallback makes the button read "Sign In".
            btnAccount.SetBinding(Button.TextProperty, new Binding("LoginName") { FallbackValue = "Sign In" });
            Grid.SetRow(btnAccount, 2);
            // Visibility is IsBusy passed through the converter stored under "Not"; the cast
            // throws if that resource is not an IValueConverter. Both buttons use the same click
            // handler.
            btnAccount.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy", converter: (IValueConverter)GetResource("Not")));
            btnAccount.Clicked += btnAccount_Clicked;
            btnAccount.SetOnAppTheme<object>(
                VisualElement.BackgroundColorProperty,
                GetResource("LightPrimaryMedium"),
                GetResource("DarkPrimaryMedium"));
            header.Children.Add(btnAccount);

            return header;
        }

        /// <summary>
        /// Each call returns a new FontImageSource, so the two buttons never share one instance;
        /// the glyph is drawn with the font family named by the "FAFamily" resource, which must be
        /// a string for the cast to succeed.
        /// </summary>
        private FontImageSource CreateAccountIcon()
        {
            return new FontImageSource
            {
                Glyph = Icon.Account,
                Size = 22d,
                FontFamily = (string)GetResource("FAFamily"),
                Color = Color.White
            };
        }

        /// <summary>
        /// Shell resources win over application resources for the same key. If neither holds the
        /// key, the application dictionary's indexer throws instead of returning null.
        /// </summary>
        private object GetResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            return Application.Current.Resources[key];
        }
    }
}
