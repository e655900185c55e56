using QRMobile.CustomControls;
using QRMobile.Infrastructure;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EntityListView : ContentView, IEntityListDelegates
    {
        public static readonly BindableProperty IsRunningProperty = BindableProperty.Create(
            nameof(IsRunning),
            typeof(bool),
            typeof(EntityListView),
            false,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                if (newValue is bool isRunning)
                    ((EntityListView)bindable).LoadingWheel.IsRunning = isRunning;
            });

        public static readonly BindableProperty OnSelectEntityCommandProperty = BindableProperty.Create(
            nameof(OnSelectEntityCommand),
            typeof(ICommand),
            typeof(EntityListView),
            null,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                if (newValue is ICommand command)
                    ((EntityListView)bindable).OnSelectEntityCommand = command;
            });

        public static readonly BindableProperty EmptyListTextProperty = BindableProperty.Create(
            nameof(EmptyListText),
            typeof(string),
            typeof(EntityListView),
            null,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                if (newValue is string text)
                    ((EntityListView)bindable).EmptyText.Text = text;
            });

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource),
            typeof(IEnumerable),
            typeof(EntityListView),
            null,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                if (newValue is IEnumerable itemsSource)
                {
                    ((EntityListView)bindable).CollectionView.ItemsSource = itemsSource;

                    var innerList = itemsSource.GetEnumerator();
                    if (!innerList.MoveNext())
                        ((EntityListView)bindable).EmptyText.IsVisible = true;
                    else
                        ((EntityListView)bindable).EmptyText.IsVisible = false;
                }
            });

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(
            nameof(ItemTemplate),
            typeof(DataTemplate),
            typeof(EntityListView),
            null,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                if (newValue is DataTemplate template)
                    ((EntityListView)bindable).CollectionView.ItemTemplate = template;
            });

        public bool IsRunning
        {
            get { return (bool)GetValue(IsRunningProperty); }
            set { SetValue(IsRunningProperty, value); }
        }

        public ICommand OnSelectEntityCommand
        {
            get { return (ICommand)GetValue(OnSelectEntityCommandProperty); }
            set { SetValue(OnSelectEntityCommandProperty, value); }
        }

        public string EmptyListText
        {
            get { return (string)GetValue(EmptyListTextProperty); }
            set { SetValue(EmptyListTextProperty, value); }
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public EntityListView()
        {
            InitializeComponent();
        }

        public object LoadDataTemplate()
        {
            return new DataTemplate(() =>
            {
                var mainTapGestureRecognizer = new TapGestureRecognizer();
                mainTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("OnSelectEntityCommand"));
                mainTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                var mainGrid = new Grid
                {
                    HeightRequest = 100,
                    ColumnDefinitions = {
                        new ColumnDefinition { Width = new GridLength(5, GridUnitType.Absolute) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                    },
                    RowDefinitions = {
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                    },
                    GestureRecognizers = { mainTapGestureRecognizer }
                };

                //Vertical accent line if unread
                var accentLine = new BoxView
                {
                    Color = Color.LimeGreen,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.Green,
                    Margin = new Thickness(2,2,0,2)
                };
                Grid.SetColumn(accentLine, 0);
                accentLine.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNew"));
                mainGrid.Children.Add(accentLine);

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

                var contentTitleLabel = new Label
                {
                    FontAttributes = FontAttributes.Italic
                };
                Grid.SetColumn(contentTitleLabel, 0);
                contentTitleLabel.SetBinding(Label.TextProperty, new Binding("ContentTitle"));
                contentTitleLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");
                contentTitleLabel.SetDynamicResource(Label.FontSizeProperty, "ContentTitleFontSize");

                var innerStackLayout = new StackLayout
                {
                    Padding = new Thickness(10),
                    Children = {
                        new StackLayout {
                            Orientation = StackOrientation.Horizontal,
                            Children = { 
                                new FontAwesomeIcon {
                                    Text = CustomControls.Icon.Info, 
                                    TextColor = Color.CornflowerBlue, 
                                    WidthRequest = 30,
                                    HorizontalOptions = LayoutOptions.Start,
                                    HorizontalTextAlignment = TextAlignment.Center,
                                    VerticalOptions = LayoutOptions.Center,
                                    FontSize = 16
                                },
                                shortTitleLabel
                            }
                        },
                        new Grid {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            ColumnDefinitions = {
                                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                                new ColumnDefinition { Width = new GridLength(100, GridUnitType.Absolute) }
                            },
                            RowDefinitions = {
                                new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                            },
                            Children = {
                                contentTitleLabel
                            }
                        }
                    }
                };
                Grid.SetColumn(innerStackLayout, 1);

                mainGrid.Children.Add(innerStackLayout);

                return mainGrid;
            });
        }
    }
}
