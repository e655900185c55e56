/*
 * Builds, in code, the view for one row of a Telerik list view and wraps it in a
 * ListViewTemplateCell. The row is a fixed-height grid: a thin left column holds a green marker
 * shown when the bound item is new, and the wide column stacks an info icon and a bold short title
 * above an italic content title. The bindings have no explicit source, so they resolve against the
 * row's binding context. A tap on the row passes that item to its OnSelectEntityCommand.
 */
using QRMobile.CustomControls;
using QRMobile.Infrastructure;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EntityListView2 : ContentView, IEntityListDelegates
    {
        private sealed partial class iv
        {
            /// <summary>
            /// Each call creates a new control tree, because a Xamarin.Forms view can have only one
            /// parent and cannot be shared between cells.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var selectGesture = new TapGestureRecognizer();
                selectGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("OnSelectEntityCommand"));
                // The "." path passes the whole bound item as the command parameter, not one of
                // its properties.
                selectGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                // Column 0 is a fixed 5 units for the marker and the star column takes the rest;
                // on a 360-wide row the content gets 355.
                var rowGrid = new Grid
                {
                    HeightRequest = 100,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(5) },
                        new ColumnDefinition { Width = GridLength.Star }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto }
                    }
                };
                // The recognizer sits on the outer grid, so the row area as a whole is the tap
                // target.
                rowGrid.GestureRecognizers.Add(selectGesture);

                // With a left margin of 2 and a right margin of 0, the marker is 3 units wide
                // inside the 5-unit column.
                var newMarker = new BoxView
                {
                    Color = Color.LimeGreen,
                    Margin = new Thickness(2, 2, 0, 2),
                    BackgroundColor = Color.Green,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetColumn(newMarker, 0);
                // When IsNew is false the marker is hidden, but column 0 keeps its fixed 5-unit
                // width, so the content does not shift.
                newMarker.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNew"));
                rowGrid.Children.Add(newMarker);

                var contentStack = new StackLayout
                {
                    Padding = new Thickness(10)
                };
                Grid.SetColumn(contentStack, 1);

                var headerStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };

                // The fixed 30-unit width keeps titles aligned across rows.
                var infoIcon = new FontAwesomeIcon
                {
                    Text = Icon.Info,
                    TextColor = Color.CornflowerBlue,
                    WidthRequest = 30,
                    HorizontalOptions = LayoutOptions.Start,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = 16
                };
                headerStack.Children.Add(infoIcon);

                var shortTitleLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    LineBreakMode = LineBreakMode.NoWrap,
                    FontAttributes = FontAttributes.Bold
                };
                shortTitleLabel.SetBinding(Label.TextProperty, new Binding("ShortTitle"));
                shortTitleLabel.SetDynamicResource(Label.TextColorProperty, "HeadingTextColor");
                shortTitleLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemTextStyle");
                shortTitleLabel.SetDynamicResource(Label.FontSizeProperty, "ShortTitleFontSize");
                headerStack.Children.Add(shortTitleLabel);

                contentStack.Children.Add(headerStack);

                // The shown code puts nothing in the 100-unit column, so the content title stops
                // 100 units short of the right edge.
                var detailGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = new GridLength(100) }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto }
                    }
                };

                var contentTitleLabel = new Label
                {
                    FontAttributes = FontAttributes.Italic
                };
                contentTitleLabel.SetBinding(Label.TextProperty, new Binding("ContentTitle"));
                Grid.SetColumn(contentTitleLabel, 0);
                contentTitleLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");
                contentTitleLabel.SetDynamicResource(Label.FontSizeProperty, "ContentTitleFontSize");
                detailGrid.Children.Add(contentTitleLabel);

                contentStack.Children.Add(detailGrid);
                // The content stack is added after the marker, but the two sit in different
                // columns, so they do not overlap.
                rowGrid.Children.Add(contentStack);

                return new ListViewTemplateCell
                {
                    View = rowGrid
                };
            }
        }
    }
}
