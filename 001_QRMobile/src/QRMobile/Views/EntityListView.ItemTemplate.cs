/*
 * Builds in code the visual tree for one entity row: a thin marker column beside a title line and
 * a detail line, wrapped in a bottom-bordered RadBorder inside a tappable root grid. Every binding
 * path is relative, so each element reads from whatever binding context the root receives. The
 * subject icon's converter comes from FindConverter, which checks this view's resources before the
 * application's.
 */
using QRMobile.Infrastructure;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;

namespace QRMobile.Views;

public partial class EntityListView : ContentView, IEntityListDelegates
{
    private object LoadDataTemplate()
    {
        var tapGesture = new TapGestureRecognizer();
        // The command and its parameter both resolve against the row's binding context; the "."
        // path passes the bound item itself, so the command receives the entity that was tapped.
        tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("OnSelectEntityCommand"));
        tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

        var readMarker = new BoxView
        {
            Color = Color.LimeGreen,
            Margin = new Thickness(2),
            BackgroundColor = Color.Green,
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand,
        };
        Grid.SetColumn(readMarker, 0);
        Grid.SetRow(readMarker, 0);
        // The marker sits in the border grid's fixed 7-unit column, so hiding it when IsReadOrNew
        // is false leaves the column empty at the same width and the text never shifts sideways.
        readMarker.SetBinding(VisualElement.IsVisibleProperty, "IsReadOrNew");

        var shortTitleLabel = new Label
        {
            LineBreakMode = LineBreakMode.NoWrap,
            HorizontalOptions = LayoutOptions.Start,
            FontAttributes = FontAttributes.Bold,
            FontSize = 16
        };
        Grid.SetColumn(shortTitleLabel, 0);
        shortTitleLabel.SetBinding(Label.TextProperty, "ShortTitle");
        shortTitleLabel.SetDynamicResource(Label.TextColorProperty, "HeadingTextColor");
        shortTitleLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemTextStyle");

        // On iOS the font uses the platform's named Small size; every other platform gets a fixed
        // 16.
        var versionLabel = new Label
        {
            LineBreakMode = LineBreakMode.NoWrap,
            HorizontalTextAlignment = TextAlignment.Center,
            TextColor = Color.LightGray,
            FontAttributes = FontAttributes.Bold,
            FontSize = Device.RuntimePlatform == Device.iOS
                ? Device.GetNamedSize(NamedSize.Small, typeof(Label))
                : 16
        };
        Grid.SetColumn(versionLabel, 1);
        // The X format shows the version in uppercase hexadecimal, so a Version of 26 displays as
        // "Version 1A".
        versionLabel.SetBinding(Label.TextProperty, "Model.Version", stringFormat: "Version {0:X}");
        versionLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemTextStyle");

        var contentTitleLabel = new Label
        {
            LineBreakMode = LineBreakMode.WordWrap,
            FontAttributes = FontAttributes.Italic,
            FontSize = 16
        };
        Grid.SetColumn(contentTitleLabel, 0);
        contentTitleLabel.SetBinding(Label.TextProperty, "ContentTitle");
        contentTitleLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");

        var subjectImage = new Image
        {
            WidthRequest = 25,
            HeightRequest = 25,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center,
        };
        // If FindConverter returns null, the binding does no conversion and the raw SubjectID
        // reaches Image.Source.
        subjectImage.SetBinding(Image.SourceProperty, "Model.SubjectID", converter: FindConverter("S2I"));

        var subjectStack = new StackLayout
        {
            Children =
            {
                subjectImage
            }
        };
        // Column 1 of detailGrid is a fixed 100 units wide, matching the version label's column in
        // titleGrid, so the icon lines up under the version.
        Grid.SetColumn(subjectStack, 1);

        var titleGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = new GridLength(100) },
            },
            RowDefinitions =
            {
                new RowDefinition { Height = GridLength.Auto }
            },
            Children =
            {
                shortTitleLabel,
                versionLabel
            }
        };

        var detailGrid = new Grid
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            ColumnDefinitions =
            {
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = new GridLength(100) }
            },
            RowDefinitions =
            {
                new RowDefinition
                {
                    Height = GridLength.Auto
                }
            },
            Children =
            {
                contentTitleLabel,
                subjectStack
            }
        };
        Grid.SetColumn(detailGrid, 1);

        var textStack = new StackLayout
        {
            Padding = new Thickness(10),
            Children =
            {
                titleGrid,
                detailGrid
            }
        };
        Grid.SetColumn(textStack, 1);
        Grid.SetRow(textStack, 0);

        // Thickness(0, 0, 0, 1) draws only the bottom edge, a one-unit separator between rows. Its
        // color follows the FlyoutHeaderItemBackgroundColor resource and updates when that
        // resource changes.
        var border = new RadBorder
        {
            BorderThickness = new Thickness(0, 0, 0, 1),
            Content = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(7) },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto }
                },
                Children =
                {
                    readMarker,
                    textStack
                }
            }
        };
        border.SetDynamicResource(RadBorder.BorderColorProperty, "FlyoutHeaderItemBackgroundColor");

        var root = new Grid
        {
            Children =
            {
                border
            }
        };
        // The gesture is attached to the outermost grid, so a tap anywhere in the row runs the
        // command.
        root.GestureRecognizers.Add(tapGesture);

        return root;
    }

    /// <summary>
    /// A local entry wins over an application entry with the same key. If the local value is found
    /// but is not a converter, the as cast yields null and the application resources are not
    /// searched. Null also comes back when neither dictionary has the key.
    /// </summary>
    private IValueConverter FindConverter(string key)
    {
        if (Resources != null && Resources.TryGetValue(key, out var value))
        {
            return value as IValueConverter;
        }

        if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
        {
            return value as IValueConverter;
        }

        return null;
    }
}
