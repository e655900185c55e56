/*
 * Sets up the application's Shell: it ends any existing MagazineApp and Startup contexts,
 * registers the navigation routes for the current platform and subscribes to connectivity and
 * Firebase push-notification events. When the network comes back with Internet access, the
 * connectivity handler asks an existing SubscriptionPage to refresh its purchases. A private
 * builder assembles a 200-unit flyout header in code, with a logo, a title, a version line and a
 * bottom row whose busy indicator and account buttons are shown or hidden by bindings. Icon fonts
 * and converters are looked up first in the shell's resources, then in the application's.
 */
using Plugin.FirebasePushNotification;
using QRMobile.CustomControls;
using QRMobile.Infrastructure;
using QRMobile.Infrastructure.Databases;
using QRMobile.Magazine.Views;
using QRMobile.Views;
using System;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Primitives;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace QRMobile
{
    public partial class AppShell : Shell
    {
        public AppShell()
        {
            // The XAML part must load before routes and handlers are attached, so that the Shell's
            // declared items exist first.
            InitializeComponent();

            // Connectivity.ConnectivityChanged is a static event, so the handler stays attached
            // for as long as the event source lives.
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

            #region iOS
            // This check and the Android check below are exact opposites, so exactly one of the
            // two route blocks runs on each construction.
            if (DeviceInfo.Platform != DevicePlatform.Android)
            {
                // Each context is ended only if it exists, so a cold start with neither context
                // set skips both calls.
                if (MagazineApp.AppContext != null)
                { MagazineApp.AppContext.Terminate(); }
                if (Startup.AppContext != null)
                { Startup.AppContext.Terminate(); }

                // Every RegisterRoute maps a route name, taken from the page type with nameof, to
                // the type Shell creates when that route is navigated to. Renaming a page class
                // therefore also renames its route string.
                Routing.RegisterRoute(nameof(NotificationDetailPage), typeof(NotificationDetailPage));
                Routing.RegisterRoute(nameof(AccountPage), typeof(AccountPage));
                Routing.RegisterRoute(nameof(SettingsPage), typeof(SettingsPage));
                Routing.RegisterRoute(nameof(SubscriptionPage), typeof(SubscriptionPage));
                Routing.RegisterRoute(nameof(DigitalLibraryStorePage), typeof(DigitalLibraryStorePage));

                Routing.RegisterRoute(nameof(NotificationListPage), typeof(NotificationListPage));
                Routing.RegisterRoute(nameof(AboutPage), typeof(AboutPage));
                Routing.RegisterRoute(nameof(AccountCreationPage), typeof(AccountCreationPage));
                Routing.RegisterRoute(nameof(SupportPage), typeof(SupportPage));
                Routing.RegisterRoute(nameof(SupportClientPage), typeof(SupportClientPage));
                Routing.RegisterRoute(nameof(PrivacyPolicyPage), typeof(PrivacyPolicyPage));

                Routing.RegisterRoute(nameof(BooksListPage), typeof(BooksListPage));
                Routing.RegisterRoute(nameof(BookPreviewPage), typeof(BookPreviewPage));
                Routing.RegisterRoute(nameof(ReaderBookPage), typeof(ReaderBookPage));

                Routing.RegisterRoute(nameof(AdvancedSearchPage), typeof(AdvancedSearchPage));
                Routing.RegisterRoute(nameof(SearchResultsPage), typeof(SearchResultsPage));
                Routing.RegisterRoute(nameof(SuggestionsResultsPage), typeof(SuggestionsResultsPage));

                Routing.RegisterRoute(nameof(QRReaderPage), typeof(QRReaderPage));

                Routing.RegisterRoute(nameof(FilterSearchPage), typeof(FilterSearchPage));

                Routing.RegisterRoute(nameof(SelectBooksListPage), typeof(SelectBooksListPage));
                Routing.RegisterRoute(nameof(ImportLibraryPage), typeof(ImportLibraryPage));
                Routing.RegisterRoute(nameof(ContentServerPage), typeof(ContentServerPage));
                Routing.RegisterRoute(nameof(AddWatchListItemPage), typeof(AddWatchListItemPage));
                Routing.RegisterRoute(nameof(DetailCardPage), typeof(DetailCardPage));
            }
            #endregion iOS

            #region android
            // This block has the same page routes as the other branch plus two startup routes.
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                if (MagazineApp.AppContext != null)
                { MagazineApp.AppContext.Terminate(); }
                if (Startup.AppContext != null)
                { Startup.AppContext.Terminate(); }

                // The route is named after StartupPage, but navigating to it creates a
                // StartupPage0, so the route string and the type created differ here.
                Routing.RegisterRoute(nameof(StartupPage), typeof(StartupPage0));
                // This multi-segment route, for example "StartupPage/MenuTabbedPage/HomePage",
                // points a nested path at HomePage.
                Routing.RegisterRoute(nameof(StartupPage) + "/" + nameof(MenuTabbedPage) + "/" + nameof(HomePage), typeof(HomePage));

                Routing.RegisterRoute(nameof(NotificationDetailPage), typeof(NotificationDetailPage));
                Routing.RegisterRoute(nameof(AccountPage), typeof(AccountPage));
                Routing.RegisterRoute(nameof(SettingsPage), typeof(SettingsPage));
                Routing.RegisterRoute(nameof(SubscriptionPage), typeof(SubscriptionPage));
                Routing.RegisterRoute(nameof(DigitalLibraryStorePage), typeof(DigitalLibraryStorePage));

                Routing.RegisterRoute(nameof(NotificationListPage), typeof(NotificationListPage));
                Routing.RegisterRoute(nameof(AboutPage), typeof(AboutPage));
                Routing.RegisterRoute(nameof(AccountCreationPage), typeof(AccountCreationPage));
                Routing.RegisterRoute(nameof(SupportPage), typeof(SupportPage));
                Routing.RegisterRoute(nameof(SupportClientPage), typeof(SupportClientPage));
                Routing.RegisterRoute(nameof(PrivacyPolicyPage), typeof(PrivacyPolicyPage));

                Routing.RegisterRoute(nameof(BooksListPage), typeof(BooksListPage));
                Routing.RegisterRoute(nameof(BookPreviewPage), typeof(BookPreviewPage));
                Routing.RegisterRoute(nameof(ReaderBookPage), typeof(ReaderBookPage));

                Routing.RegisterRoute(nameof(AdvancedSearchPage), typeof(AdvancedSearchPage));
                Routing.RegisterRoute(nameof(SearchResultsPage), typeof(SearchResultsPage));
                Routing.RegisterRoute(nameof(SuggestionsResultsPage), typeof(SuggestionsResultsPage));

                Routing.RegisterRoute(nameof(QRReaderPage), typeof(QRReaderPage));

                Routing.RegisterRoute(nameof(FilterSearchPage), typeof(FilterSearchPage));

                Routing.RegisterRoute(nameof(SelectBooksListPage), typeof(SelectBooksListPage));
                Routing.RegisterRoute(nameof(ImportLibraryPage), typeof(ImportLibraryPage));
                Routing.RegisterRoute(nameof(ContentServerPage), typeof(ContentServerPage));
                Routing.RegisterRoute(nameof(AddWatchListItemPage), typeof(AddWatchListItemPage));
                Routing.RegisterRoute(nameof(DetailCardPage), typeof(DetailCardPage));
            }
            #endregion android


            #region notifier -- firebase push
            // The four handlers are added to the shared CrossFirebasePushNotification.Current
            // instance, so each new AppShell adds another set of subscriptions.
            CrossFirebasePushNotification.Current.OnTokenRefresh += CrossFirebasePushNotificationBase_OnTokenRefresh;
            CrossFirebasePushNotification.Current.OnNotificationReceived += CrossFirebasePushNotification_OnNotificationReceived;
            CrossFirebasePushNotification.Current.OnNotificationOpened += CrossFirebasePushNotification_OnNotificationOpened;
            CrossFirebasePushNotification.Current.OnNotificationDeleted += CrossFirebasePushNotification_OnNotificationDeleted;
            #endregion notifier -- firebase push
        }

        /// <summary>
        /// Only a change whose new state is NetworkAccess.Internet starts a refresh. Local-only,
        /// constrained or lost access does nothing.
        /// </summary>
        public void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            if (e.NetworkAccess == NetworkAccess.Internet)
            {
                // GetInstance can return null when no subscription page has been created yet. In
                // that case no purchases are updated.
                if (SubscriptionPage.GetInstance() != null)
                {
                    ((SubscriptionPage)SubscriptionPage.GetInstance()).UpdatePurchases();
                }
            }
        }

        #region flyout header
        /// <summary>
        /// Builds the flyout header in code and returns it. The Grid's children inherit its
        /// BindingContext, so AppVersion, CanSignIn, LoginName and the buttons' IsBusy must all be
        /// on that context.
        /// </summary>
        private View LoadFlyoutHeader()
        {
            var headerGrid = new Grid
            {
                HeightRequest = 200d,
                RowSpacing = 0d
            };
            headerGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "NavigationPrimary");
            // The three row heights, 80 + 50 + 70, add up to the 200 set as HeightRequest, so the
            // rows fill the header exactly.
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(80) });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(70) });

            var logoImage = new Image
            {
                Aspect = Aspect.AspectFit,
                WidthRequest = 75d,
                Margin = new Thickness(10d),
                HeightRequest = 75d,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Source = ImageSource.FromFile("app_logo.png"),
                Opacity = 0.9
            };
            // Row 0 holds only the logo, a 75 by 75 image with a 10-unit margin.
            Grid.SetRow(logoImage, 0);
            headerGrid.Children.Add(logoImage);

            var titleLayout = new StackLayout();
            // Row 1 stacks the title and the version line.
            Grid.SetRow(titleLayout, 1);

            var titleLabel = new Label
            {
                Text = "Riverside Reading Room",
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
            // The version comes from the binding context's AppVersion and is shown through the
            // format string, so a value of 2.1 displays as "Ver 2.1".
            versionLabel.SetBinding(Label.TextProperty, new Binding("AppVersion", stringFormat: "Ver {0}"));
            titleLayout.Children.Add(versionLabel);
            headerGrid.Children.Add(titleLayout);

            var busyIndicator = new RadBusyIndicator
            {
                AnimationType = AnimationType.Animation7,
                AnimationContentColor = Color.Orange,
                AnimationContentHeightRequest = 50d,
                AnimationContentWidthRequest = 50d
            };
            // The indicator is bound to IsBusy on the page object, not on the inherited context.
            // It both spins and becomes visible only while that flag is true.
            busyIndicator.SetBinding(RadBusyIndicator.IsBusyProperty, new Binding("IsBusy", source: page));
            busyIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy", source: page));
            // The busy indicator and both buttons share row 2 and lie on top of each other. Their
            // visibility bindings decide which one the user sees.
            Grid.SetRow(busyIndicator, 2);
            headerGrid.Children.Add(busyIndicator);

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
            Grid.SetRow(btnSignIn, 2);
            // The sign-in button shows only while CanSignIn is true on the binding context.
            btnSignIn.SetBinding(VisualElement.IsVisibleProperty, new Binding("CanSignIn"));
            // Both header buttons share the btnAccount_Clicked handler, so signing in and opening
            // the account go through the same handler.
            btnSignIn.Clicked += btnAccount_Clicked;
            btnSignIn.SetDynamicResource(VisualElement.BackgroundColorProperty, "NavigationPrimary");
            btnSignIn.SetDynamicResource(Button.TextColorProperty, "DefaultButtonTextColor");
            headerGrid.Children.Add(btnSignIn);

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
            // The button shows the logged-in name. If LoginName cannot be resolved, FallbackValue
            // shows "Sign In" instead.
            btnAccount.SetBinding(Button.TextProperty, new Binding("LoginName") { FallbackValue = "Sign In" });
            Grid.SetRow(btnAccount, 2);
            // The "Not" converter, looked up by GetStaticResource, inverts the context's IsBusy,
            // so this button is shown only when IsBusy is false.
            btnAccount.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy", converter: (IValueConverter)GetStaticResource("Not")));
            btnAccount.Clicked += btnAccount_Clicked;
            btnAccount.SetDynamicResource(VisualElement.BackgroundColorProperty, "PrimaryMedium");
            headerGrid.Children.Add(btnAccount);

            return headerGrid;
        }

        /// <summary>
        /// Each call builds a new FontImageSource, so the two buttons never share an icon object.
        /// The glyph comes from Icon.Account, drawn in white at size 22.
        /// </summary>
        private FontImageSource CreateAccountIcon()
        {
            return new FontImageSource
            {
                Glyph = Icon.Account,
                Size = 22d,
                FontFamily = (string)GetStaticResource("FAFamily"),
                Color = Color.White
            };
        }

        /// <summary>
        /// Resolves a resource key in two steps, first in the shell's own Resources, then in
        /// Application.Current.Resources. It returns null when neither has the key.
        /// </summary>
        private object GetStaticResource(string key)
        {
            // The null check on Resources guards the lookup before the shell's own dictionary is
            // searched.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // The application's dictionary is searched only if the shell's did not have the key. A
            // missing Application.Current is skipped and falls through to null.
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
        #endregion flyout header
    }
}
