/*
 * Builds, in code, the visual cell for one entity row of a Telerik list view, using the Xamarin
 * Community Toolkit markup extensions instead of XAML. Every binding path is resolved against the
 * row's binding context: IsReadOrNew, ShortTitle, Model.Version, ContentTitle, Model.SubjectID and
 * OnSelectEntityCommand. Font sizes come from PlatformFontSize, which turns a per-platform size
 * string into a number. The "S2I" converter is looked up in the application resources when the
 * template is built, so it must already be registered by then.
 */
using System;
using Telerik.XamarinForms.DataControls.ListView;
using Telerik.XamarinForms.Primitives;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
    public partial class EntityListView2 : ContentView, Infrastructure.IEntityListDelegates
    {
        /// <summary>
        /// Creates a new cell tree on every call, so no view instance is shared between calls.
        /// </summary>
        object LoadDataTemplate()
        {
            // The outer grid carries the tap recognizer, so a tap anywhere on the row runs
            // OnSelectEntityCommand from the binding context. The binding path "." passes the
            // row's own context object as the command parameter.
            return new ListViewTemplateCell
            {
                View = new Grid
                {
                    Children =
                    {
                        new RadBorder
                        {
                            // Only the bottom edge gets a border, which draws a 1-unit separator
                            // under each row. Its colour is a dynamic resource, so it follows
                            // theme changes. Inside, column 0 is a fixed 7-unit strip holding the
                            // green BoxView, shown only while IsReadOrNew is true. Column 1 takes
                            // the remaining width for the text.
                            BorderThickness = new Thickness(0, 0, 0, 1),
                            Content = new Grid
                            {
                                Children =
                                {
                                    new BoxView { Color = Color.LimeGreen, Margin=2, BackgroundColor = Color.Green, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand }.Column(0).Row(0).Bind(IsVisibleProperty, "IsReadOrNew"),
                                    new StackLayout
                                    {
                                        Padding=10,
                                        Children =
                                        {
                                            new Grid
                                            {
                                                // The header line puts ShortTitle in a star-sized
                                                // column with NoWrap, so long titles are cut off
                                                // rather than pushing the version aside. The version
                                                // sits in a fixed 100-wide column and is formatted
                                                // as hexadecimal, so a version of 255 reads "Version
                                                // FF". On iOS the version label uses the named size
                                                // "Small", while the other platforms use 16.
                                                Children =
                                                {
                                                    new Label { HorizontalOptions=LayoutOptions.Start, LineBreakMode= LineBreakMode.NoWrap }.Column(0)
                                                        .Bind("ShortTitle")
                                                        .DynamicResource(Label.TextColorProperty, "HeadingTextColor")
                                                        .DynamicResource(Label.StyleProperty, "ListItemTextStyle")
                                                        .Bold().FontSize(PlatformFontSize("16", "16", "16")),
                                                    new Label{ HorizontalTextAlignment=TextAlignment.Center, LineBreakMode=LineBreakMode.NoWrap}.Column(1)
                                                        .Bind(Label.TextProperty, "Model.Version", stringFormat: "Version {0:X}")
                                                        .TextColor(Color.LightGray)
                                                        .DynamicResource(Label.StyleProperty, "ListItemTextStyle").Bold().FontSize(PlatformFontSize("Small", "16", "16")),
                                                },
                                                ColumnDefinitions = {
                                                    new ColumnDefinition{ Width = new GridLength(1,GridUnitType.Star) },
                                                    new ColumnDefinition { Width=100}
                                                },
                                                RowDefinitions = {
                                                    new RowDefinition{ Height=GridLength.Auto}
                                                }
                                            },
                                            new Grid
                                            {
                                               HorizontalOptions = LayoutOptions.FillAndExpand,
                                               VerticalOptions = LayoutOptions.FillAndExpand,
                                               Children=
                                               {
                                                    new Label{
                                                       // ContentTitle word-wraps in the star column and can
                                                       // grow over several lines. Beside it, in a fixed
                                                       // 100-wide column, is a 25-unit centred image whose
                                                       // source comes from Model.SubjectID passed through
                                                       // the "S2I" converter.
                                                       LineBreakMode = LineBreakMode.WordWrap
                                                   }.Column(0)
                                                   .Bind("ContentTitle")
                                                   .DynamicResource(Label.StyleProperty, "ListItemDetailTextStyle")
                                                   .Italic().FontSize(PlatformFontSize("16", "16", "16")),
                                                    new StackLayout
                                                    {
                                                        Children =
                                                        {
                                                            new Image().Bind(Image.SourceProperty, "Model.SubjectID", converter: (IValueConverter)Application.Current.Resources["S2I"]).Size(25).Center().CenterVertical()
                                                        }
                                                    }.Column(1)
                                               },
                                                ColumnDefinitions = {
                                                    new ColumnDefinition{ Width = new GridLength(1,GridUnitType.Star) },
                                                    new ColumnDefinition { Width=100}
                                                },
                                                RowDefinitions = {
                                                    new RowDefinition{ Height=GridLength.Auto}
                                                }
                                            }.Column(1)
                                        }
                                    }.Column(1).Row(0)
                                },
                                ColumnDefinitions = {
                                    new ColumnDefinition{ Width = 7 },
                                    new ColumnDefinition { Width = new GridLength(1,GridUnitType.Star) }
                                },
                                RowDefinitions = {
                                    new RowDefinition{ Height=GridLength.Auto}
                                }
                            }
                        }.DynamicResource(RadBorder.BorderColorProperty, "FlyoutHeaderItemBackgroundColor"),
                    },
                    GestureRecognizers =
                    {
                        new TapGestureRecognizer()
                            .Bind(TapGestureRecognizer.CommandProperty, "OnSelectEntityCommand")
                            .Bind(TapGestureRecognizer.CommandParameterProperty, ".")
                    }
                }
            };
        }

        /// <summary>
        /// Takes the three candidate sizes as strings, so each one can be either a number or a
        /// named size.
        /// </summary>
        static double PlatformFontSize(string iOS, string android, string uwp)
        {
            // Any platform other than iOS or Android falls through to the uwp value.
            var value = Device.RuntimePlatform == Device.iOS ? iOS
                : Device.RuntimePlatform == Device.Android ? android
                : uwp;
            // FontSizeConverter parses a numeric string such as "16" to 16.0 and resolves a named
            // size such as "Small" to that platform's size for it.
            return (double)new FontSizeConverter().ConvertFromInvariantString(value);
        }
    }
}
