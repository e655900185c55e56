/*
 * Builds, in code, the list cell used by EntityListView2: an outer grid that carries a tap
 * gesture, a RadBorder drawing the row separator, and an inner two-column grid with the icon on
 * the left and a text stack on the right. Every displayed value is bound to properties of the
 * row's binding context, and colors and font sizes come from dynamic resources so they follow
 * resource changes at runtime. The content title uses a different label per platform. The trailing
 * column shows a subject image through a converter from application resources, plus a days count.
 */
using System.Collections.Generic;
using Telerik.XamarinForms.DataControls.ListView;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;

using QRMobile.Infrastructure;

namespace QRMobile.Views
{
    public partial class EntityListView2 : ContentView, IEntityListDelegates
	{
        // Builds the item cell: icon, title with version, content title,
        // subject image and the number of days since the item.
        private sealed class EntityItemTemplate
        {
            /// <summary>
            /// Each call builds new controls and a new ListViewTemplateCell, so no visual tree is
            /// shared between calls.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ListViewTemplateCell();

                var gridOuter = new Grid();
                var tap = new TapGestureRecognizer();
                // The command is resolved by path on the item, so each bound item must expose
                // OnSelectEntityCommand; binding the parameter to "." passes the item itself to
                // the command.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("OnSelectEntityCommand"));
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                gridOuter.GestureRecognizers.Add(tap);

                var rad = new RadBorder();
                // A thickness of (0, 0, 0, 1) draws only a one-unit bottom edge, which separates
                // consecutive rows.
                rad.BorderThickness = new Thickness(0, 0, 0, 1);
                rad.SetDynamicResource(RadBorder.BorderColorProperty, "FlyoutHeaderItemBackgroundColor");

                var grid = new Grid();
                grid.Padding = 10;
                // The icon column is fixed at 40 units and the star column takes the remaining
                // width; the single Auto row grows to the taller of the two columns.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var sl = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center };
                Grid.SetColumn(sl, 0);
                var icon = new EntityIconView() { HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Center };
                sl.Children.Add(icon);
                grid.Children.Add(sl);

                var stack = new StackLayout { Padding = 10 };
                Grid.SetColumn(stack, 1);

                var stackHeader = new StackLayout() { Orientation = StackOrientation.Horizontal };
                // FillAndExpand together with WordWrap lets a long title wrap within column 1
                // instead of being cut off.
                var title = new Label() { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center };
                title.SetBinding(Label.TextProperty, new Binding("ShortTitleWithVersion"));
                title.SetDynamicResource(Label.TextColorProperty, "HeadingTextColor");
                title.LineBreakMode = LineBreakMode.WordWrap;
                title.VerticalTextAlignment = TextAlignment.Center;
                // Local values such as the Bold set below take precedence over the same properties
                // in the style, whatever the style sets.
                title.SetDynamicResource(VisualElement.StyleProperty, "ListItemTextStyle");
                title.FontAttributes = FontAttributes.Bold;
                title.SetDynamicResource(Label.FontSizeProperty, "ShortTitleFontSize");
                stackHeader.Children.Add(title);
                stack.Children.Add(stackHeader);

                var gridSub = new Grid() { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
                gridSub.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                // The content title gets whatever width remains after the fixed 100-unit trailing
                // column that holds the image and the days count.
                gridSub.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });
                gridSub.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var iosLabel = new Label();
                iosLabel.SetBinding(Label.TextProperty, new Binding("ContentTitle"));
                Grid.SetColumn(iosLabel, 0);
                iosLabel.SetDynamicResource(Label.TextColorProperty, "TextColor");
                iosLabel.LineBreakMode = LineBreakMode.WordWrap;
                iosLabel.FontAttributes = FontAttributes.Italic;
                iosLabel.SetDynamicResource(Label.FontSizeProperty, "ContentTitleFontSize");

                var androidLabel = new Label();
                androidLabel.SetBinding(Label.TextProperty, new Binding("ContentTitle"));
                Grid.SetColumn(androidLabel, 0);
                // Only the Android label renders ContentTitle as HTML; the iOS label shows the
                // same text as plain text.
                androidLabel.TextType = TextType.Html;
                androidLabel.SetDynamicResource(Label.TextColorProperty, "TextColor");
                androidLabel.LineBreakMode = LineBreakMode.WordWrap;
                androidLabel.FontAttributes = FontAttributes.Italic;
                androidLabel.SetDynamicResource(Label.FontSizeProperty, "ContentTitleFontSize");

                var contentTitle = new OnPlatform<View>();
                contentTitle.Platforms.Add(new On { Platform = new List<string> { Device.iOS }, Value = iosLabel });
                contentTitle.Platforms.Add(new On { Platform = new List<string> { Device.Android }, Value = androidLabel });

                // The ContentView gets no Grid.SetColumn call, so it sits in gridSub's default
                // column 0 alongside the per-platform label it wraps.
                gridSub.Children.Add(new ContentView
                {
                    Content = contentTitle
                });

                var stackTrailing = new StackLayout();
                Grid.SetColumn(stackTrailing, 1);
                const string s2i = "S2I";
                var img = new Image()
                {
                    WidthRequest = 25,
                    HeightRequest = 25,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                };
                // The converter is read from Application.Current.Resources under the S2I key when
                // the cell is built, and it maps Model.SubjectID to an image source.
                img.SetBinding(Image.SourceProperty, new Binding("Model.SubjectID", converter: (IValueConverter)Application.Current.Resources[s2i]));
                stackTrailing.Children.Add(img);

                // The fixed font size of 15 is not a dynamic resource, so the days text does not
                // follow the theme's font size resources.
                var dayText = new Label() { FontAttributes = FontAttributes.Italic, HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Center, FontSize = 15 };
                dayText.SetBinding(Label.TextProperty, new Binding("DaysAgo"));
                stackTrailing.Children.Add(dayText);

                gridSub.Children.Add(stackTrailing);

                stack.Children.Add(gridSub);
                grid.Children.Add(stack);
                // The nesting is grid inside border, border inside gridOuter, and gridOuter as the
                // cell view, so the tap gesture covers the whole row including the border.
                rad.Content = grid;
                gridOuter.Children.Add(rad);
                cell.View = gridOuter;

                return cell;
            }
        }
    }
}
