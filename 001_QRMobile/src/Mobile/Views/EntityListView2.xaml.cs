/*
 * Builds, in code, the visual tree for one row of an entity list and resolves the value converters
 * its bindings need. LoadDataTemplate creates a tap-enabled card whose labels, icons, marker and
 * image bind to properties of the row's binding context. Two of those bindings need converters,
 * which FindStaticResource looks up by key. It searches the elements in parentValues first, then
 * application-level resources. Colours, styles and font sizes are attached as dynamic resources,
 * so they follow later changes to those resource entries.
 */
namespace QRMobile.Views
{
	using QRMobile.CustomControls;
	using Telerik.XamarinForms.DataControls.ListView;
	using Telerik.XamarinForms.Primitives;
	using Xamarin.Forms;

	public partial class EntityListView2 : Xamarin.Forms.ContentView, QRMobile.Infrastructure.IEntityListDelegates
	{
		private sealed partial class iw
		{
			/// <summary>
			/// Returns a new ListViewTemplateCell on each call, so every row gets its own control
			/// tree rather than sharing instances.
			/// </summary>
			internal object LoadDataTemplate()
			{
				var cell = new ListViewTemplateCell();

				var rootGrid = new Grid();
				var tapGestureRecognizer = new TapGestureRecognizer();
				// The command is resolved from the row's binding context, and the "." path passes
				// the whole item as the parameter, so the command receives the tapped entity
				// itself.
				tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, "OnSelectEntityCommand");
				tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
				rootGrid.GestureRecognizers.Add(tapGestureRecognizer);

				// Only the bottom edge has thickness, which draws a one-unit separator line under
				// each card.
				var border = new RadBorder
				{
					BorderThickness = new Thickness(0d, 0d, 0d, 1d)
				};
				border.SetDynamicResource(RadBorder.BorderColorProperty, "FlyoutHeaderItemBackgroundColor");

				var cardGrid = new Grid();
				// The fixed 5-unit first column holds the new-item marker strip, and the star
				// column gives the rest of the width to the content.
				cardGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5) });
				cardGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
				cardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

				var newMarker = new BoxView
				{
					Color = Color.LimeGreen,
					Margin = new Thickness(2d, 2d, 0d, 2d),
					BackgroundColor = Color.Green,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand
				};
				Grid.SetColumn(newMarker, 0);
				Grid.SetRow(newMarker, 0);
				// The strip shows only while IsNew is true; when it is hidden, column 0 keeps its
				// 5-unit width.
				newMarker.SetBinding(VisualElement.IsVisibleProperty, "IsNew");
				cardGrid.Children.Add(newMarker);

				var contentStack = new StackLayout
				{
					Padding = new Thickness(10d)
				};
				Grid.SetColumn(contentStack, 1);
				Grid.SetRow(contentStack, 0);

				var headingStack = new StackLayout
				{
					Orientation = StackOrientation.Horizontal
				};

				var regularIcon = new FontAwesomeIcon
				{
					Text = Icon.DotCircle,
					TextColor = Color.CornflowerBlue,
					WidthRequest = 30d,
					HorizontalOptions = LayoutOptions.Start,
					HorizontalTextAlignment = TextAlignment.Center,
					VerticalOptions = LayoutOptions.Center,
					FontSize = 16d
				};
				// Both icons use the same glyph in different colours; this one binds IsGSR through
				// the converter stored under "Not", while the IndianRed one binds IsGSR directly.
				regularIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsGSR", converter: (IValueConverter)FindStaticResource("Not")));
				headingStack.Children.Add(regularIcon);

				var gsrIcon = new FontAwesomeIcon
				{
					Text = Icon.DotCircle,
					TextColor = Color.IndianRed,
					WidthRequest = 30d,
					HorizontalOptions = LayoutOptions.Start,
					HorizontalTextAlignment = TextAlignment.Center,
					VerticalOptions = LayoutOptions.Center,
					FontSize = 16d
				};
				gsrIcon.SetBinding(VisualElement.IsVisibleProperty, "IsGSR");
				headingStack.Children.Add(gsrIcon);

				var headingLabel = new Label
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.Center,
					LineBreakMode = LineBreakMode.WordWrap,
					VerticalTextAlignment = TextAlignment.Center,
					FontAttributes = FontAttributes.Bold
				};
				headingLabel.SetBinding(Label.TextProperty, "ShortTitle");
				headingLabel.SetDynamicResource(Label.TextColorProperty, "HeadingTextColor");
				headingLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemTextStyle");
				// A dynamic resource on FontSize is a local value, so it overrides any font size
				// that the ListItemTextStyle style sets.
				headingLabel.SetDynamicResource(Label.FontSizeProperty, "ShortTitleFontSize");
				headingStack.Children.Add(headingLabel);
				contentStack.Children.Add(headingStack);

				var detailGrid = new Grid
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand
				};
				detailGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
				// The subject column is fixed at 100 units, so a long ContentTitle wraps within
				// the star column instead of pushing the image aside.
				detailGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });
				detailGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

				var contentTitleLabel = new Label
				{
					LineBreakMode = LineBreakMode.WordWrap,
					FontAttributes = FontAttributes.Italic
				};
				contentTitleLabel.SetBinding(Label.TextProperty, "ContentTitle");
				Grid.SetColumn(contentTitleLabel, 0);
				contentTitleLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");
				contentTitleLabel.SetDynamicResource(Label.FontSizeProperty, "ContentTitleFontSize");
				detailGrid.Children.Add(contentTitleLabel);

				var subjectStack = new StackLayout();
				Grid.SetColumn(subjectStack, 1);

				var subjectImage = new Image
				{
					WidthRequest = 25d,
					HeightRequest = 25d,
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center
				};
				// SubjectID is read through the Model property of the item and turned into an
				// image source by the "S2I" converter.
				subjectImage.SetBinding(Image.SourceProperty, new Binding("Model.SubjectID", converter: (IValueConverter)FindStaticResource("S2I")));
				subjectStack.Children.Add(subjectImage);

				var daysAgoLabel = new Label
				{
					FontAttributes = FontAttributes.Italic,
					HorizontalTextAlignment = TextAlignment.Center,
					HorizontalOptions = LayoutOptions.Center,
					FontSize = 15d
				};
				daysAgoLabel.SetBinding(Label.TextProperty, "DaysAgo");
				subjectStack.Children.Add(daysAgoLabel);

				detailGrid.Children.Add(subjectStack);
				contentStack.Children.Add(detailGrid);
				cardGrid.Children.Add(contentStack);
				border.Content = cardGrid;
				rootGrid.Children.Add(border);
				cell.View = rootGrid;
				return cell;
			}

			/// <summary>
			/// Returns the first match for the key, so a parent's entry takes precedence over an
			/// application entry with the same key.
			/// </summary>
			private object FindStaticResource(string key)
			{
				if (parentValues != null)
				{
					foreach (var parent in parentValues)
					{
						// Entries that are not VisualElements, or that have no Resources, are
						// skipped rather than ending the search.
						if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
						{
							return value;
						}
					}
				}

				if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
				{
					return appValue;
				}

				// A null result, cast to IValueConverter by the callers, leaves the binding with
				// no converter, so the raw value is applied.
				return null;
			}
		}
	}
}
