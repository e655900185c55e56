/*
 * Builds the shell's styles and navigation in code, with theme-following colors on a base style
 * shared by tab bar and pages, flyout visual states, a Home tab disabled while IsBusy is true, and
 * a Logout menu item.
 */
using Humanizer;
using Plugin.FirebasePushNotification;
using QRMobile.CustomControls;
using QRMobile.Infrastructure;
using QRMobile.MarkupExtensions;
using QRMobile.ViewModels;
using QRMobile.Views;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile
{
	[XamlFilePath("UWPAppShell.xaml")]
	public partial class UWPAppShell : Shell
	{
		private static object AppResource(string key)
		{
			return Application.Current.Resources[key];
		}

		/// <summary>
		/// Pairs a dark and a light resource into one binding, so the color switches with the app
		/// theme.
		/// </summary>
		private static object ThemeValue(string darkKey, string lightKey)
		{
			var theme = new AppThemeBindingExtension
			{
				Dark = AppResource(darkKey),
				Light = AppResource(lightKey)
			};
			return ((IMarkupExtension<BindingBase>)theme).ProvideValue(null);
		}

		private void InitializeComponent()
		{
			var resources = new ResourceDictionary();

			var baseStyle = new Style(typeof(Element)) { ApplyToDerivedTypes = true };
			baseStyle.Setters.Add(new Setter { Property = Shell.BackgroundColorProperty, Value = ThemeValue("DarkNavigationPrimary", "LightNavigationPrimary") });
			baseStyle.Setters.Add(new Setter { Property = Shell.ForegroundColorProperty, Value = ThemeValue("DarkShellForeColor", "LightShellForeColor") });
			baseStyle.Setters.Add(new Setter { Property = Shell.TitleColorProperty, Value = ThemeValue("DarkTitleColor", "LightTitleColor") });
			baseStyle.Setters.Add(new Setter { Property = Shell.DisabledColorProperty, Value = Color.FromHex("#B4FFFFFF") });
			baseStyle.Setters.Add(new Setter { Property = Shell.UnselectedColorProperty, Value = Color.FromHex("#95FFFFFF") });
			baseStyle.Setters.Add(new Setter { Property = Shell.TabBarBackgroundColorProperty, Value = ThemeValue("DarkNavigationSecondary", "LightNavigationSecondary") });
			baseStyle.Setters.Add(new Setter { Property = Shell.TabBarForegroundColorProperty, Value = ThemeValue("DarkFrameBack", "LightFrameBack") });
			baseStyle.Setters.Add(new Setter { Property = Shell.TabBarUnselectedColorProperty, Value = ThemeValue("DarkTabUnselectedColor", "LightTabUnselectedColor") });
			baseStyle.Setters.Add(new Setter { Property = Shell.TabBarTitleColorProperty, Value = ThemeValue("DarkTabTitleColor", "LightTabTitleColor") });
			resources.Add("BaseStyle", baseStyle);

			resources.Add(new Style(typeof(TabBar)) { BasedOn = baseStyle });
			resources.Add(new Style(typeof(ContentPage)) { BasedOn = baseStyle, ApplyToDerivedTypes = true });
			resources.Add(new Style(typeof(NavigationPage)) { BasedOn = baseStyle, ApplyToDerivedTypes = true });

			var flyoutLabelStyle = new Style(typeof(Label)) { Class = "FlyoutItemLabelStyle" };
			flyoutLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.White });
			resources.Add(flyoutLabelStyle);

			var flyoutNormal = new VisualState { Name = "Normal" };
			flyoutNormal.Setters.Add(new Setter
			{
				Property = VisualElement.BackgroundColorProperty,
				Value = Device.RuntimePlatform == Device.UWP ? Color.Transparent
					: Device.RuntimePlatform == Device.iOS ? Color.White
					: Color.Default
			});
			flyoutNormal.Setters.Add(new Setter { TargetName = "FlyoutItemLabel", Property = Label.TextColorProperty, Value = AppResource("Primary") });
			var flyoutSelected = new VisualState { Name = "Selected" };
			flyoutSelected.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = AppResource("Primary") });
			var flyoutStates = new VisualStateGroup { Name = "CommonStates" };
			flyoutStates.States.Add(flyoutNormal);
			flyoutStates.States.Add(flyoutSelected);
			var flyoutGroups = new VisualStateGroupList();
			flyoutGroups.Add(flyoutStates);
			var flyoutLayoutStyle = new Style(typeof(Layout)) { Class = "FlyoutItemLayoutStyle", ApplyToDerivedTypes = true };
			flyoutLayoutStyle.Setters.Add(new Setter { Property = VisualStateManager.VisualStateGroupsProperty, Value = flyoutGroups });
			resources.Add(flyoutLayoutStyle);

			var menuNormal = new VisualState { Name = "Normal" };
			menuNormal.Setters.Add(new Setter { TargetName = "FlyoutItemLabel", Property = Label.TextColorProperty, Value = AppResource("Primary") });
			var menuStates = new VisualStateGroup { Name = "CommonStates" };
			menuStates.States.Add(menuNormal);
			var menuGroups = new VisualStateGroupList();
			menuGroups.Add(menuStates);
			var menuLayoutStyle = new Style(typeof(Layout)) { Class = "MenuItemLayoutStyle", ApplyToDerivedTypes = true };
			menuLayoutStyle.Setters.Add(new Setter { Property = VisualStateManager.VisualStateGroupsProperty, Value = menuGroups });
			resources.Add(menuLayoutStyle);

			Resources = resources;

			Title = "QRMobile";
			FlyoutBehavior = FlyoutBehavior.Flyout;
			SetValue(Shell.NavBarIsVisibleProperty, true);
			this.SetDynamicResource(Shell.FlyoutBackgroundColorProperty, "ControlBackgroundColor");
			this.SetDynamicResource(Shell.TabBarBackgroundColorProperty, "NavigationSecondary");
			Visual = VisualMarker.Material;
			Opacity = 0.9;
			ItemTemplate = (DataTemplate)AppResource("ItemTemplateSelector");
			FlyoutHeaderTemplate = new DataTemplate(LoadFlyoutHeader);

			var homeItem = new FlyoutItem
			{
				Title = "Home",
				FlyoutDisplayOptions = FlyoutDisplayOptions.AsSingleItem,
				AutomationId = "home"
			};
			homeItem.SetBinding(BaseShellItem.IsEnabledProperty, new Binding("IsBusy", converter: (IValueConverter)AppResource("Not")));
			homeItem.Icon = new FontImageSource
			{
				Glyph = Icon.Home,
				FontFamily = (string)AppResource("FAFamily"),
				Color = Color.YellowGreen,
				Size = 44
			};

			var homeContent = new ShellContent
			{
				Title = "Home",
				Route = "home",
				StyleId = "homePage",
				ContentTemplate = new DataTemplate(typeof(HomePage))
			};
			homeContent.SetValue(Shell.TabBarBackgroundColorProperty, Color.FromHex("#563D7C"));
			homePage = homeContent;
			homeItem.Items.Add(homeContent);
			Items.Add(homeItem);

			var logoutItem = new MenuItem { Text = "Logout" };
			logoutItem.StyleClass = new System.Collections.Generic.List<string> { "MenuItemLayoutStyle" };
			logoutItem.Clicked += OnLogoutClicked;
			Items.Add(logoutItem);
		}
	}
}
