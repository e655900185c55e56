/*
 * Builds the question page in code: a subject header with a show-answers switch, navigation and
 * bookmark buttons bound to the carousel's current item, and a carousel rendering each question's
 * HTML body and explanation.
 */
using HtmlAgilityPack;
using LabelHtml.Forms.Plugin.Abstractions;
using Newtonsoft.Json;
using QRMobile.CustomControls;
using QRMobile.Helpers;
using QRMobile.Models.Execution;
using QRMobile.Repository;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Serilog;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
    public partial class MCQExecutionPage : ContentPageBase
    {
		private MCQExecutionPage page;
		/// <summary>
		/// Every carousel item's switch binds two-way to this one, so all answer toggles stay in
		/// step.
		/// </summary>
		private Switch showAnswers;
		private ImageButton prevBtn;
		private ImageButton nextButton;
		private CarouselView carouselView;

		#region Drawing

		/// <summary>
		/// Builds the multiple choice question page: the subject header, the
		/// navigation and bookmark controls and the carousel of questions.
		/// </summary>
		private void InitializeComponent()
		{
			page = this;
			page.SetBinding(Page.TitleProperty, new Binding("TitleX"));
			page.SetDynamicResource(VisualElement.BackgroundColorProperty, "ControlBackgroundColor");
			Resources.Add("S2HTML", new String2RichTextHtml());

			var fontFamily = Application.Current.Resources["FAFamily"] as string;
			var subjectIconConverter = Application.Current.Resources["S2I"] as IValueConverter;

			carouselView = new CarouselView()
			{
				ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal)
				{
					SnapPointsAlignment = SnapPointsAlignment.Center,
					SnapPointsType = SnapPointsType.MandatorySingle
				},
				ItemTemplate = new DataTemplate(() =>
				{
					var questionBody = new HtmlLabel
					{
						FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
						LineHeight = 0.8d
					};
					questionBody.SetBinding(Label.TextProperty, new Binding("QuestionBody", BindingMode.TwoWay));

					var questionScroll = new ScrollView
					{
						Padding = (Application.Current.Resources["Nano"] as Thickness?).Value,
						Content = questionBody
					};
					questionScroll.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVectorDataLoaded", source: page));

					var itemSubjectIcon = new Image { VerticalOptions = LayoutOptions.Center, Margin = new Thickness(1), WidthRequest = 25, HeightRequest = 25 };
					itemSubjectIcon.SetBinding(Image.SourceProperty, new Binding("SubjectVM.ID", converter: subjectIconConverter));
					Grid.SetColumn(itemSubjectIcon, 0);

					var itemLearnModeIcon = new IonIconLabel
					{
						Text = IonIcon.Book,
						FontSize = 22,
						TextColor = Color.CornflowerBlue,
						VerticalTextAlignment = TextAlignment.Center,
						VerticalOptions = LayoutOptions.Center
					};
					itemLearnModeIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IsLearnMode", source: page));

					var itemTestModeIcon = new IonIconLabel
					{
						Text = IonIcon.Timer,
						FontSize = 22,
						TextColor = Color.IndianRed,
						VerticalTextAlignment = TextAlignment.Center,
						VerticalOptions = LayoutOptions.Center
					};
					itemTestModeIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IsTestMode", source: page));

					var itemSubjectName = new Label
					{
						VerticalOptions = LayoutOptions.Center,
						FontSize = 12,
						LineBreakMode = LineBreakMode.TailTruncation
					};
					itemSubjectName.SetBinding(Label.TextProperty, "SubjectVM.Name");

					var itemSubjectInfo = new StackLayout
					{
						Orientation = StackOrientation.Vertical,
						Margin = new Thickness(2),
						Padding = new Thickness(2),
						Children = { itemLearnModeIcon, itemTestModeIcon, itemSubjectName }
					};
					Grid.SetColumn(itemSubjectInfo, 1);

					var itemAnswersLabel = new Label
					{
						Text = "Show Answers",
						FontSize = (Application.Current.Resources["Micro"] as double?).Value,
					};

					var itemAnswersSwitch = new Switch
					{
						ThumbColor = (Color)Application.Current.Resources["DefaultButtonColor"],
						IsToggled = showAnswers.IsToggled,
						HorizontalOptions = LayoutOptions.Center
					};

					itemAnswersSwitch.SetBinding(Switch.IsToggledProperty, new Binding("IsToggled", BindingMode.TwoWay, source: showAnswers));

					var itemAnswersToggle = new StackLayout
					{
						Children = { itemAnswersLabel, itemAnswersSwitch }
					};
					Grid.SetColumn(itemAnswersToggle, 2);
					itemAnswersToggle.SetBinding(VisualElement.IsVisibleProperty, "IsLearnMode");

					var itemSubjectBorder = new RadBorder
					{
						HeightRequest = 80,
						Content = new Grid()
						{
							ColumnDefinitions =
							{
								new ColumnDefinition { Width = new GridLength(50) },
								new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
								new ColumnDefinition { Width = new GridLength(100) }
							},
							Children = { itemSubjectIcon, itemSubjectInfo, itemAnswersToggle }
						}
					};
					itemSubjectBorder.SetDynamicResource(RadBorder.BorderColorProperty, "FlyoutHeaderItemBackgroundColor");

					var explanationBody = new HtmlLabel();
					explanationBody.SetBinding(Label.TextProperty, "ExplanationBody");

					return new ContentView
					{
						Content = new Grid
						{
							VerticalOptions = LayoutOptions.FillAndExpand,
							HorizontalOptions = LayoutOptions.FillAndExpand,
							RowDefinitions = {
								new RowDefinition { Height = new GridLength(40) },
								new RowDefinition { Height = new GridLength(5, GridUnitType.Star) },
								new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
							},
							Children = {
								{ new StackLayout
								{
									Padding = (Application.Current.Resources["Nano"] as Thickness?).Value,
									Children = {
										new StackLayout
										{
											Children = { questionScroll }
										}
									}
								}, 0, 1 },
								{ new ScrollView
								{
									Padding = (Application.Current.Resources["Nano"] as Thickness?).Value,
									Content = new StackLayout
									{
										Children = {
											itemSubjectBorder,
											new StackLayout
											{
												Children = { explanationBody }
											}
										}
									}
								}, 0, 2 }
							}
						}
					};
				})
			};
			carouselView.SetBinding(ItemsView.ItemsSourceProperty, "Questions");

			var subjectIcon = new Image { VerticalOptions = LayoutOptions.Center, Margin = new Thickness(1), WidthRequest = 25, HeightRequest = 25 };
			subjectIcon.SetBinding(Image.SourceProperty, new Binding("SubjectVM.ID", converter: subjectIconConverter));
			Grid.SetColumn(subjectIcon, 0);

			var learnModeIcon = new IonIconLabel
			{
				Text = IonIcon.Book,
				FontSize = 22,
				TextColor = Color.CornflowerBlue,
				VerticalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.Center
			};
			learnModeIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IsLearnMode", source: page));

			var testModeIcon = new IonIconLabel
			{
				Text = IonIcon.Timer,
				FontSize = 22,
				TextColor = Color.IndianRed,
				VerticalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.Center
			};
			testModeIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IsTestMode", source: page));

			var subjectName = new Label
			{
				VerticalOptions = LayoutOptions.Center,
				FontAttributes = (FontAttributes)new FontAttributesConverter().ConvertFromInvariantString("Bold"),
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				LineBreakMode = LineBreakMode.TailTruncation
			};
			subjectName.SetBinding(Label.TextProperty, "SubjectVM.Name");

			var subjectInfo = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Margin = new Thickness(2),
				Padding = new Thickness(2),
				Children = { learnModeIcon, testModeIcon, subjectName }
			};
			Grid.SetColumn(subjectInfo, 1);

			var answersLabel = new Label
			{
				Text = "Show Answers"
			};
			answersLabel.SetDynamicResource(Label.FontSizeProperty, "Micro");

			showAnswers = new Switch
			{
				HorizontalOptions = LayoutOptions.Center
			};
			showAnswers.SetDynamicResource(Switch.ThumbColorProperty, "DefaultButtonColor");
			showAnswers.Toggled += showAnswers_Toggled;

			var answersToggle = new StackLayout
			{
				Children = { answersLabel, showAnswers }
			};
			Grid.SetColumn(answersToggle, 2);
			answersToggle.SetBinding(VisualElement.IsVisibleProperty, "IsLearnMode");

			RadBorder bookBorder = new RadBorder
			{
				HeightRequest = 80,
				Content = new Grid
				{
					ColumnDefinitions =
					{
						new ColumnDefinition { Width = new GridLength(50) },
						new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
						new ColumnDefinition { Width = new GridLength(100) }
					},
					Children = { subjectIcon, subjectInfo, answersToggle }
				}
			};
			bookBorder.SetDynamicResource(RadBorder.BorderColorProperty, "FlyoutHeaderItemBackgroundColor");

			var currencyButton = new RadButton
			{
				TextColor = Color.WhiteSmoke,
				BackgroundColor = Color.IndianRed,
				FontAttributes = (FontAttributes)new FontAttributesConverter().ConvertFromInvariantString("Bold"),
				CornerRadius = 5,
				HeightRequest = 30,
				WidthRequest = 80,
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
				VerticalOptions = LayoutOptions.Center
			};
			currencyButton.SetBinding(Button.TextProperty, new Binding("CurrentItem.Currency", source: carouselView));
			Grid.SetColumn(currencyButton, 1);
			currencyButton.Clicked += OnCurrencyClicked;

			prevBtn = new ImageButton
			{
				Source = new FontImageSource()
				{
					FontFamily = fontFamily,
					Glyph = QRMobile.CustomControls.Icon.Left,
					Size = 32,
					Color = Color.CornflowerBlue
				},
				BackgroundColor = Color.Transparent
			};
			Grid.SetColumn(prevBtn, 0);
			prevBtn.Clicked += RadButton_Clicked;

			nextButton = new ImageButton
			{
				Source = new FontImageSource()
				{
					FontFamily = fontFamily,
					Glyph = QRMobile.CustomControls.Icon.Right,
					Size = 32,
					Color = Color.CornflowerBlue,
				},
				BackgroundColor = Color.Transparent
			};
			Grid.SetColumn(nextButton, 2);
			nextButton.Clicked += nextButton_Clicked;

			var navigationGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.Center,
				ColumnSpacing = 1, // Value of 1 is chosen as unit
				Margin = new Thickness(0),
				ColumnDefinitions = {
					new ColumnDefinition { Width = new GridLength(30) },
					new ColumnDefinition { Width = new GridLength(100) },
					new ColumnDefinition { Width = new GridLength(30) }
				},
				Children = { currencyButton, prevBtn, nextButton }
			};
			Grid.SetColumn(navigationGrid, 0);
			Grid.SetColumnSpan(navigationGrid, 3);

			var firstButton = new ImageButton
			{
				Padding = new Thickness(5),
				Source = new FontImageSource()
				{
					FontFamily = fontFamily,
					Glyph = QRMobile.CustomControls.FAIcons.Asterisk,
					Size = 24,
					Color = Color.Green,
				},
				BackgroundColor = Color.Transparent
			};
			Grid.SetColumn(firstButton, 0);
			firstButton.Clicked += first_Clicked;

			var bookmarkButton = new ImageButton
			{
				Padding = new Thickness(5),
				Source = new FontImageSource()
				{
					FontFamily = fontFamily,
					Glyph = QRMobile.CustomControls.FAIcons.Star,
					Size = 24,
					Color = Color.Gray,
				},
				BackgroundColor = Color.Transparent
			};
			Grid.SetColumn(bookmarkButton, 2);
			bookmarkButton.SetBinding(ImageButton.CommandProperty, "BookmarkCommand");
			bookmarkButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));
			bookmarkButton.SetBinding(VisualElement.IsVisibleProperty,
				new Binding("CurrentItem.IsBookmarked", converter: Application.Current.Resources["Not"] as IValueConverter, source: carouselView));

			var bookmarkedButton = new ImageButton
			{
				Padding = new Thickness(5),
				Source = new FontImageSource()
				{
					FontFamily = fontFamily,
					Glyph = QRMobile.CustomControls.FAIcons.Star,
					Size = 24,
					Color = Color.Gold,
				},
				BackgroundColor = Color.Transparent
			};
			Grid.SetColumn(bookmarkedButton, 2);
			bookmarkedButton.SetBinding(ImageButton.CommandProperty, "BookmarkCommand");
			bookmarkedButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));
			bookmarkedButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("CurrentItem.IsBookmarked", source: carouselView));

			RadBorder controlBorder = new RadBorder
			{
				Content = new Grid()
				{
					ColumnDefinitions =
					{
						new ColumnDefinition { Width = new GridLength(40) },
						new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
						new ColumnDefinition { Width = new GridLength(40) }
					},
					Children = { navigationGrid, firstButton, bookmarkButton, bookmarkedButton }
				}
			};

			var busyIndicator = new RadBusyIndicator
			{
				AnimationContentColor = Color.Orange,
				AnimationType = Telerik.XamarinForms.Primitives.AnimationType.Animation10,
				AnimationContentHeightRequest = 50,
				AnimationContentWidthRequest = 50,
				Content = carouselView
			};
			busyIndicator.SetBinding(RadBusyIndicator.IsBusyProperty, "IsBusy");

			var activityIndicator = new ActivityIndicator
			{
				Color = Color.Orange,
				BackgroundColor = Color.Transparent,
				HeightRequest = 50,
				WidthRequest = 50,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
			};
			activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsBusy", BindingMode.OneWay, source: page));
			activityIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy", BindingMode.OneWay, source: page));

			Content = new StackLayout
			{
				Children = {
					bookBorder,
					controlBorder,
					new Grid
					{
						HorizontalOptions = LayoutOptions.FillAndExpand,
						VerticalOptions = LayoutOptions.FillAndExpand,
						Children = { busyIndicator, activityIndicator }
					}
				}
			};
		}

		#endregion
	}
}
