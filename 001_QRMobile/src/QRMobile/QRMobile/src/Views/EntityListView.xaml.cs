/*
 * Builds, in code, the visual template for one row of an entity list and resolves converter
 * resources for it. LoadDataTemplate assembles a tappable grid with two parts: an icon column, and
 * a text column holding the bold title, a platform-specific content title, a subject image and a
 * days-ago label. Every binding path is relative to the row item's BindingContext.
 * FindStaticResource supplies the image converter by searching this view's resources first and
 * then the application's.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;
using QRMobile.Helpers;
using QRMobile.Infrastructure;
using QRMobile.Interfaces;
using QRMobile.Models.Custom;
using Telerik.XamarinForms.DataControls;
using Telerik.XamarinForms.Primitives;

using Xamarin.Forms;
using QRMobile.Styles;
using LabelHtml.Forms.Plugin.Abstractions;
using QRMobile.Resources;

namespace QRMobile.Views
{
    public partial class EntityListView : ContentView, IEntityListDelegates
    {
        /// <summary>
        /// Builds a new view tree on each call, so each row gets its own controls. The bound item
        /// must expose ShortTitleWithVersion, ContentTitle, DaysAgo, Model.SubjectID and
        /// OnSelectEntityCommand; a missing property leaves that binding empty instead of throwing.
        /// </summary>
        private object LoadDataTemplate()
        {
            var tapGesture = new TapGestureRecognizer();
            // The command is resolved on the row item itself, not on the page's view model, and
            // the "." path passes the whole item as the command parameter.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, "OnSelectEntityCommand");
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

            var iconLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Children = {
                    new EntityIconView() {
                        HorizontalOptions = LayoutOptions.Fill,
                        VerticalOptions = LayoutOptions.Center
                    }
                }
            };
            // Column 0 of the inner grid inside the border, which is fixed at 40 units wide.
            Grid.SetColumn(iconLayout, 0);

            var titleLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                FontAttributes = FontAttributes.Bold
            };
            titleLabel.SetBinding(Label.TextProperty, "ShortTitleWithVersion");
            // Dynamic resources are re-read whenever the matching dictionary entry changes, so the
            // title's colour, style and size follow resource swaps at run time.
            titleLabel.SetDynamicResource(Label.TextColorProperty, "HeadingTextColor");
            titleLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemTextStyle");
            titleLabel.SetDynamicResource(Label.FontSizeProperty, "ShortTitleFontSize");

            var iosContentTitleLabel = new Label
            {
                LineBreakMode = LineBreakMode.WordWrap,
                FontAttributes = FontAttributes.Italic
            };
            iosContentTitleLabel.SetBinding(Label.TextProperty, "ContentTitle");
            Grid.SetColumn(iosContentTitleLabel, 0);
            iosContentTitleLabel.SetDynamicResource(Label.TextColorProperty, "TextColor");
            iosContentTitleLabel.SetDynamicResource(Label.FontSizeProperty, "ContentTitleFontSize");

            // TextType.Html makes Android render markup inside ContentTitle, while the iOS label
            // shows the text as plain text.
            var androidContentTitleLabel = new Label
            {
                TextType = TextType.Html,
                LineBreakMode = LineBreakMode.WordWrap,
                FontAttributes = FontAttributes.Italic
            };
            androidContentTitleLabel.SetBinding(Label.TextProperty, "ContentTitle");
            Grid.SetColumn(androidContentTitleLabel, 0);
            androidContentTitleLabel.SetDynamicResource(Label.TextColorProperty, "TextColor");
            androidContentTitleLabel.SetDynamicResource(Label.FontSizeProperty, "ContentTitleFontSize");

            // OnPlatform picks one of the two labels by the running platform. On any other
            // platform neither entry matches, so the content falls back to OnPlatform's Default,
            // which is not set here.
            var contentTitleView = new ContentView()
            {
                Content = new OnPlatform<View>
                {
                    Platforms =
                    {
                        new On { Platform = new List<string> { Device.iOS }, Value = iosContentTitleLabel },
                        new On { Platform = new List<string> { Device.Android }, Value = androidContentTitleLabel }
                    }
                }
            };

            var subjectImage = new Image
            {
                WidthRequest = 25,
                HeightRequest = 25,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            // If no resource with this key is found, FindStaticResource returns null and the
            // binding runs with no converter, passing the raw SubjectID to Image.Source.
            subjectImage.SetBinding(Image.SourceProperty, new Binding("Model.SubjectID", converter: (IValueConverter)FindStaticResource("S2I")));

            var daysAgoLabel = new Label
            {
                FontAttributes = FontAttributes.Italic,
                HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = 15
            };
            daysAgoLabel.SetBinding(Label.TextProperty, "DaysAgo");

            var subjectLayout = new StackLayout
            {
                Children = { subjectImage, daysAgoLabel }
            };
            Grid.SetColumn(subjectLayout, 1);

            // The star column takes whatever width is left after the fixed 100-unit column that
            // holds the subject image and the days-ago label.
            var detailGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions = { new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }, new ColumnDefinition { Width = new GridLength(100) } },
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto } },
                Children = { contentTitleView, subjectLayout }
            };

            var textLayout = new StackLayout
            {
                Padding = 10,
                Children = {
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children = { titleLabel }
                    },
                    detailGrid
                }
            };
            Grid.SetColumn(textLayout, 1);

            // A thickness of 1 on the bottom edge only draws a thin separator under each row.
            var border = new RadBorder()
            {
                BorderThickness = new Thickness(0, 0, 0, 1),
                Content = new Grid()
                {
                    Padding = 10,
                    ColumnDefinitions = { new ColumnDefinition { Width = new GridLength(40) }, new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) } },
                    RowDefinitions = { new RowDefinition { Height = GridLength.Auto } },
                    Children = { iconLayout, textLayout }
                }
            };
            border.SetDynamicResource(RadBorder.BorderColorProperty, "FlyoutHeaderItemBackgroundColor");

            // Putting the gesture on the outermost grid makes the whole row area, border included,
            // respond to taps.
            var view = new Grid
            {
                GestureRecognizers = { tapGesture },
                Children = { border }
            };

            return view;
        }

        /// <summary>
        /// Searches two scopes in order, this view's own Resources and then the application's, and
        /// returns the first match. Returns null when neither scope has the key, so callers must
        /// accept a missing value.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            // Application.Current can be null when no application is running, and the
            // null-conditional guards against that case.
            var appResources = Application.Current?.Resources;
            if (appResources != null && appResources.TryGetValue(key, out value))
                return value;

            return null;
        }
    }
}
