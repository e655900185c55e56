/*
 * Builds in code the row template for the entity list. Each row is a swipe view whose right-hand
 * items run download and bookmark commands, wrapped around a tappable grid that selects the entry.
 * Commands, visibility flags and texts are bound by path strings against the row's binding
 * context, so the item must expose RequestDownloadCommand, BookmarkCommand, OnSelectEntityCommand,
 * IsNew, IsGSR, ShortTitle, ContentTitle, DaysAgo and Model.SubjectID. A misspelled path leaves
 * the target at its default instead of throwing. The font family and converters come from
 * FindResource, which checks the view's resources before the application's.
 */
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Primitives;
using QRMobile.CustomControls;
using QRMobile.Helpers;
using QRMobile.Infrastructure;
using Xamarin.Forms;

namespace QRMobile.Views
{
    public partial class EntityListView : ContentView, IEntityListDelegates
    {
        /// <summary>
        /// Template for one entry row: swipe to download or bookmark, tap to select.
        /// </summary>
        private DataTemplate CreateEntityItemTemplate()
        {
            // The factory lambda runs for every row the list realizes, so each row gets its own
            // control tree. Only the bindings tie that tree to a particular item.
            return new DataTemplate( () =>
            {
                var swipeView = new SwipeView();
                // Colors set with SetDynamicResource track later changes to the resource. A theme
                // switch therefore recolors rows that already exist.
                swipeView.SetDynamicResource( VisualElement.BackgroundColorProperty, "ControlBackgroundColor" );

                var downloadItem = new SwipeItem
                {
                    Text = "Download",
                    BackgroundColor = Color.CornflowerBlue
                };
                // The command is looked up on the row's item, not on this view, so each item
                // carries its own download behavior.
                downloadItem.SetBinding( MenuItem.CommandProperty, "RequestDownloadCommand" );
                // The "." path passes the whole bound item as the parameter, so the command learns
                // which entry was swiped.
                downloadItem.SetBinding( MenuItem.CommandParameterProperty, "." );
                // If "FAFamily" is found in neither resource dictionary, FindResource returns null
                // and the cast leaves FontFamily null instead of failing.
                downloadItem.IconImageSource = new FontImageSource
                {
                    Glyph = Icon.Downloads,
                    FontFamily = (string)this.FindResource( "FAFamily" ),
                    Size = 12,
                    Color = Color.WhiteSmoke
                };

                var bookmarkItem = new SwipeItem
                {
                    Text = "Bookmark",
                    BackgroundColor = Color.LightGreen
                };
                bookmarkItem.SetBinding( MenuItem.CommandProperty, "BookmarkCommand" );
                bookmarkItem.SetBinding( MenuItem.CommandParameterProperty, "." );
                bookmarkItem.IconImageSource = new FontImageSource
                {
                    Glyph = FAIcons.Star,
                    FontFamily = (string)this.FindResource( "FAFamily" ),
                    Size = 12,
                    Color = Color.WhiteSmoke
                };

                // Both actions sit in RightItems, so they are reached by the same swipe direction,
                // download first and bookmark second.
                swipeView.RightItems = new SwipeItems { downloadItem, bookmarkItem };

                var outerGrid = new Grid();
                var tap = new TapGestureRecognizer();
                // The tap recognizer sits on outerGrid, which wraps the whole row. A tap anywhere
                // on the row selects it, passing the item as the parameter as the swipe items do.
                tap.SetBinding( TapGestureRecognizer.CommandProperty, "OnSelectEntityCommand" );
                tap.SetBinding( TapGestureRecognizer.CommandParameterProperty, "." );
                outerGrid.GestureRecognizers.Add( tap );

                // A thickness of (0, 0, 0, 1) draws only a bottom edge, which serves as the
                // separator line between rows.
                var border = new RadBorder
                {
                    BorderThickness = new Thickness( 0, 0, 0, 1 )
                };
                border.SetDynamicResource( RadBorder.BorderColorProperty, "FlyoutHeaderItemBackgroundColor" );

                var rowGrid = new Grid();
                // Column 0 is a fixed 5-unit strip for the new-entry marker, and the star column
                // takes all remaining width for the content.
                rowGrid.ColumnDefinitions.Add( new ColumnDefinition { Width = new GridLength( 5 ) } );
                rowGrid.ColumnDefinitions.Add( new ColumnDefinition { Width = GridLength.Star } );
                rowGrid.RowDefinitions.Add( new RowDefinition { Height = GridLength.Auto } );

                // With a left margin of 2 in the 5-unit column, the marker is drawn 3 units wide
                // and inset 2 at top and bottom.
                var newMarker = new BoxView
                {
                    Color = Color.LimeGreen,
                    Margin = new Thickness( 2, 2, 0, 2 ),
                    BackgroundColor = Color.Green,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetColumn( newMarker, 0 );
                Grid.SetRow( newMarker, 0 );
                // The marker is shown only while the item's IsNew is true, and the strip stays
                // reserved when it is hidden.
                newMarker.SetBinding( VisualElement.IsVisibleProperty, "IsNew" );
                rowGrid.Children.Add( newMarker );

                var contentStack = new StackLayout
                {
                    Padding = new Thickness( 10 )
                };
                Grid.SetColumn( contentStack, 1 );
                Grid.SetRow( contentStack, 0 );

                var titleStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };

                var regularIcon = new FontAwesomeIcon
                {
                    Text = Icon.DotCircle,
                    TextColor = Color.CornflowerBlue,
                    WidthRequest = 30,
                    HorizontalOptions = LayoutOptions.Start,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = 16
                };
                // This icon's visibility is IsGSR passed through the converter stored under "Not",
                // while gsrIcon below binds IsGSR directly. The two same-glyph icons are told
                // apart only by color.
                regularIcon.SetBinding( VisualElement.IsVisibleProperty, new Binding( "IsGSR", converter: (IValueConverter)this.FindResource( "Not" ) ) );
                titleStack.Children.Add( regularIcon );

                var gsrIcon = new FontAwesomeIcon
                {
                    Text = Icon.DotCircle,
                    TextColor = Color.IndianRed,
                    WidthRequest = 30,
                    HorizontalOptions = LayoutOptions.Start,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = 16
                };
                gsrIcon.SetBinding( VisualElement.IsVisibleProperty, "IsGSR" );
                titleStack.Children.Add( gsrIcon );

                var shortTitle = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    LineBreakMode = LineBreakMode.WordWrap,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontAttributes = FontAttributes.Bold
                };
                shortTitle.SetBinding( Label.TextProperty, "ShortTitle" );
                shortTitle.SetDynamicResource( Label.TextColorProperty, "HeadingTextColor" );
                shortTitle.SetDynamicResource( VisualElement.StyleProperty, "ListItemTextStyle" );
                // The font size comes from a dynamic resource after the style is applied, so
                // ShortTitleFontSize decides the size.
                shortTitle.SetDynamicResource( Label.FontSizeProperty, "ShortTitleFontSize" );
                titleStack.Children.Add( shortTitle );

                contentStack.Children.Add( titleStack );

                var detailGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                detailGrid.ColumnDefinitions.Add( new ColumnDefinition { Width = GridLength.Star } );
                // The detail row splits into a flexible text column and a fixed 100-unit column
                // that stacks the subject image above the days-ago label.
                detailGrid.ColumnDefinitions.Add( new ColumnDefinition { Width = new GridLength( 100 ) } );
                detailGrid.RowDefinitions.Add( new RowDefinition { Height = GridLength.Auto } );

                var contentTitle = new Label
                {
                    LineBreakMode = LineBreakMode.WordWrap,
                    FontAttributes = FontAttributes.Italic
                };
                Grid.SetColumn( contentTitle, 0 );
                contentTitle.SetBinding( Label.TextProperty, "ContentTitle" );
                contentTitle.SetDynamicResource( VisualElement.StyleProperty, "ListItemDetailTextStyle" );
                contentTitle.SetDynamicResource( Label.FontSizeProperty, "ContentTitleFontSize" );
                detailGrid.Children.Add( contentTitle );

                var subjectStack = new StackLayout();
                Grid.SetColumn( subjectStack, 1 );

                var subjectImage = new Image
                {
                    WidthRequest = 25,
                    HeightRequest = 25,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                // The image source comes from the nested path Model.SubjectID, turned into an
                // image by the converter stored under "S2I".
                subjectImage.SetBinding( Image.SourceProperty, new Binding( "Model.SubjectID", converter: (IValueConverter)this.FindResource( "S2I" ) ) );
                subjectStack.Children.Add( subjectImage );

                var daysAgo = new Label
                {
                    FontAttributes = FontAttributes.Italic,
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    FontSize = 15
                };
                daysAgo.SetBinding( Label.TextProperty, "DaysAgo" );
                subjectStack.Children.Add( daysAgo );

                detailGrid.Children.Add( subjectStack );
                contentStack.Children.Add( detailGrid );
                rowGrid.Children.Add( contentStack );

                // Assembly runs inside out: rowGrid goes into the border, the border into
                // outerGrid, and outerGrid becomes the swipe view's content.
                border.Content = rowGrid;
                outerGrid.Children.Add( border );
                swipeView.Content = outerGrid;

                return swipeView;
            } );
        }

        /// <summary>
        /// Looks up a resource by key in this view's own Resources, then in the application's, and
        /// returns null when neither has it. If "FAFamily" is defined in both, the view's value
        /// wins, so a view can override an app-wide value.
        /// </summary>
        private object FindResource( string key )
        {
            if ( this.Resources != null && this.Resources.TryGetValue( key, out var value ) )
            {
                return value;
            }

            // Each link is checked for null before TryGetValue, so a missing application or
            // dictionary falls through to the null result.
            if ( Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue( key, out value ) )
            {
                return value;
            }

            return null;
        }
    }
}
