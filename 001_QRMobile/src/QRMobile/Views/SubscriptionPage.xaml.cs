/*
 * Builds the subscription screen in code: a licence banner, a five-row caption/value details grid,
 * a description, a policy link, restore and upgrade buttons, and a plan features list. AddCaption
 * and AddValue fill one grid row each, with the caption in column 0 and the bound value in column
 * 1.
 */
using QRModels;
using QRMobile.CustomControls;
using QRMobile.Utils;
using QRMobile.ViewModels;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
    public partial class SubscriptionPage : ContentPageBase
    {
        /// <summary>
        /// Content and the spinner share the root grid's single cell, so the spinner overlays the
        /// page whenever the page's own IsBusy is true.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = Application.Current.Resources;

            SetDynamicResource(BackgroundColorProperty, "ControlBackgroundColor");
            Title = "Subscription";

            var content = new StackLayout { Spacing = 5d };

            var licenceLabel = new Label
            {
                Text = "You are using this app under Mellelix Suite Licence",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            licenceLabel.SetDynamicResource(Label.TextColorProperty, "FrameFore");
            var licenceFrame = new Frame { HasShadow = false, Content = licenceLabel };
            licenceFrame.SetDynamicResource(BackgroundColorProperty, "FrameBack");
            licenceFrame.SetDynamicResource(Frame.BorderColorProperty, "FrameBorderColor");
            licenceFrame.SetBinding(IsVisibleProperty, "IsMellelixSuiteLicence");
            content.Children.Add(licenceFrame);

            var detailsGrid = new Grid { ColumnSpacing = 15d };
            detailsGrid.ColumnDefinitions.Add(new ColumnDefinition());
            detailsGrid.ColumnDefinitions.Add(new ColumnDefinition());
            for (int row = 0; row < 5; row++)
            {
                detailsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20d) });
            }

            double shortTitleFontSize = (double)resources["ShortTitleFontSize"];
            AddCaption(detailsGrid, "Subscription Name", 0, shortTitleFontSize);
            AddCaption(detailsGrid, "Current Plan", 1, shortTitleFontSize);
            AddCaption(detailsGrid, "Expires In", 2, shortTitleFontSize);
            AddCaption(detailsGrid, "Price", 3, shortTitleFontSize);
            AddCaption(detailsGrid, "Source", 4, shortTitleFontSize);
            AddValue(detailsGrid, new Binding("Name"), 0, shortTitleFontSize);
            AddValue(detailsGrid, new Binding("Scheme", converter: (IValueConverter)resources["S2N"]), 1, shortTitleFontSize);
            AddValue(detailsGrid, new Binding("Expiry"), 2, shortTitleFontSize);
            AddValue(detailsGrid, new Binding("LocalizedPrice"), 3, shortTitleFontSize);
            AddValue(detailsGrid, new Binding("Source"), 4, shortTitleFontSize);

            var detailsFrame = new Frame { HasShadow = false, Content = detailsGrid };
            detailsFrame.SetDynamicResource(BackgroundColorProperty, "ControlBackgroundColor");
            content.Children.Add(detailsFrame);

            var descriptionLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            descriptionLabel.SetBinding(Label.TextProperty, "Description");
            descriptionLabel.SetDynamicResource(Label.TextColorProperty, "FrameFore");
            var descriptionFrame = new Frame { HasShadow = false, Content = descriptionLabel };
            descriptionFrame.SetDynamicResource(BackgroundColorProperty, "FrameBack");
            descriptionFrame.SetDynamicResource(Frame.BorderColorProperty, "FrameBorderColor");
            content.Children.Add(descriptionFrame);

            var policyLabel = new Label
            {
                Text = "View Cancellation and Refund Policy",
                HorizontalOptions = LayoutOptions.Center,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                AutomationId = "subscriptioncenter",
                TextColor = Color.CornflowerBlue
            };
            var policyTap = new TapGestureRecognizer();
            policyTap.Tapped += TapGestureRecognizer_OnTapped;
            policyLabel.GestureRecognizers.Add(policyTap);
            content.Children.Add(policyLabel);

            var notConverter = (IValueConverter)resources["Not"];
            string iconFontFamily = (string)resources["FAFamily"];

            var restoreIcon = new FontImageSource { Glyph = Icon.Redo, Size = 24d, FontFamily = iconFontFamily };
            restoreIcon.SetDynamicResource(FontImageSource.ColorProperty, "DefaultButtonTextColor");
            var restoreButton = new RadButton
            {
                Text = "Restore Purchase",
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(5d),
                Padding = new Thickness(10d),
                WidthRequest = 250d,
                ImageSource = restoreIcon
            };
            restoreButton.SetDynamicResource(BackgroundColorProperty, "DefaultButtonColor");
            restoreButton.SetDynamicResource(Button.TextColorProperty, "DefaultButtonTextColor");
            restoreButton.SetBinding(IsVisibleProperty, new Binding("IsMellelixSuiteLicence", converter: notConverter));
            restoreButton.Clicked += RestorePurchase;
            content.Children.Add(restoreButton);

            var upgradeIcon = new FontImageSource { Glyph = Icon.Upgrade, Size = 24d, FontFamily = iconFontFamily };
            upgradeIcon.SetDynamicResource(FontImageSource.ColorProperty, "SecondaryButtonTextColor");
            var upgradeButton = new RadButton
            {
                Text = "View Upgrade Plans",
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(5d),
                Padding = new Thickness(10d),
                WidthRequest = 250d,
                ImageSource = upgradeIcon
            };
            upgradeButton.SetDynamicResource(BackgroundColorProperty, "SecondaryButtonColor");
            upgradeButton.SetDynamicResource(Button.BorderColorProperty, "SecondaryButtonTextColor");
            upgradeButton.SetBinding(IsVisibleProperty, new Binding("IsMellelixSuiteLicence", converter: notConverter));
            upgradeButton.Clicked += ViewUpgradePlans;
            content.Children.Add(upgradeButton);

            var planFeaturesLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10d)
            };
            planFeaturesLabel.SetBinding(Label.TextProperty, new Binding("PlanName", stringFormat: "{0} Plan Features"));
            planFeaturesLabel.SetBinding(Label.TextColorProperty, new Binding("Subscription.SchemeType", converter: (IValueConverter)resources["P2TC"]));
            var planBorder = new RadBorder { HeightRequest = 60d, Content = planFeaturesLabel };
            planBorder.SetBinding(BackgroundColorProperty, new Binding("Subscription.SchemeType", converter: (IValueConverter)resources["P2C"]));
            content.Children.Add(planBorder);

            var featuresView = new CollectionView
            {
                Margin = new Thickness(10d),
                SelectionMode = SelectionMode.None,
                ItemTemplate = new DataTemplate(CreateFeatureItem)
            };
            featuresView.SetBinding(ItemsView.ItemsSourceProperty, "Features");
            content.Children.Add(featuresView);

            var busyIndicator = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 50d,
                HeightRequest = 50d,
                Color = Color.Orange
            };
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsBusy", source: this));
            busyIndicator.SetBinding(IsVisibleProperty, new Binding("IsBusy", source: this));

            var root = new Grid();
            root.Children.Add(content);
            root.Children.Add(busyIndicator);
            Content = root;
        }

        private static void AddCaption(Grid grid, string text, int row, double fontSize)
        {
            var label = new Label
            {
                Text = text,
                HorizontalTextAlignment = TextAlignment.End,
                FontSize = fontSize
            };
            Grid.SetColumn(label, 0);
            Grid.SetRow(label, row);
            grid.Children.Add(label);
        }

        private static void AddValue(Grid grid, BindingBase textBinding, int row, double fontSize)
        {
            var label = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = fontSize,
                FontAttributes = FontAttributes.Bold | FontAttributes.Italic
            };
            // The binding has no source, so it resolves against the page's inherited
            // BindingContext.
            label.SetBinding(Label.TextProperty, textBinding);
            Grid.SetColumn(label, 1);
            Grid.SetRow(label, row);
            grid.Children.Add(label);
        }
    }
}
