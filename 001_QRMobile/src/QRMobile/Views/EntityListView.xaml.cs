/*
 * Builds a keyword search bar with filter buttons above a pull-to-refresh list that picks a
 * template for each item.
 */
using QRMobile.CustomControls;
using QRMobile.Helpers;
using QRMobile.Infrastructure;
using QRMobile.Styles;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace QRMobile.Views
{
    public partial class EntityListView : ContentView, IEntityListDelegates
    {
        /// <summary>
        /// The icon font family is read from this view's resources first, then from the
        /// application's resources.
        /// </summary>
        private void InitializeComponent()
        {
            searchView = this;
            if (StyleId == null)
                StyleId = "searchView";

            var rd = new ResourceDictionary();
            Resources = rd;
            rd.MergedWith = typeof(DefaultStyles);

            var announcementTemplate = new DataTemplate();
            var announcementLoader = new ig { root = this };
            announcementLoader.parentValues = new object[] { announcementTemplate, rd, this };
            ((IDataTemplate)announcementTemplate).LoadTemplate = announcementLoader.LoadDataTemplate;
            rd.Add("AnnouncementTemplate", announcementTemplate);

            var entityTemplate = new DataTemplate();
            var entityLoader = new ih { root = this };
            entityLoader.parentValues = new object[] { entityTemplate, rd, this };
            ((IDataTemplate)entityTemplate).LoadTemplate = entityLoader.LoadDataTemplate;
            rd.Add("EntityTemplate", entityTemplate);

            var anyTemplate = new DataTemplate();
            var anyLoader = new ii { root = this };
            anyLoader.parentValues = new object[] { anyTemplate, rd, this };
            ((IDataTemplate)anyTemplate).LoadTemplate = anyLoader.LoadDataTemplate;
            rd.Add("AnyTemplate", anyTemplate);

            var ruleTemplate = new DataTemplate();
            var ruleLoader = new ij { root = this };
            ruleLoader.parentValues = new object[] { ruleTemplate, rd, this };
            ((IDataTemplate)ruleTemplate).LoadTemplate = ruleLoader.LoadDataTemplate;
            rd.Add("RuleTemplate", ruleTemplate);

            EntityDataTemplateSelector entityDataTemplateSelector = new EntityDataTemplateSelector
            {
                EntityTemplate = entityTemplate,
                AnnouncementTemplate = announcementTemplate,
                RuleTemplate = ruleTemplate,
                AnyTemplate = anyTemplate
            };
            rd.Add("EntitySelector", entityDataTemplateSelector);
            Resources = rd;

            var faFamily = rd.TryGetValue("FAFamily", out var family)
                ? (string)family
                : (string)Application.Current.Resources["FAFamily"];

            var rootStack = new StackLayout { Orientation = StackOrientation.Vertical };
            rootStack.SetDynamicResource(VisualElement.BackgroundColorProperty, "ControlBackgroundColor");

            var searchGrid = new Grid
            {
                ColumnSpacing = 0,
                BackgroundColor = Color.Transparent
            };
            searchBar = searchGrid;
            if (searchGrid.StyleId == null)
                searchGrid.StyleId = "searchBar";
            searchGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowSearch", source: this));
            searchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
            searchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("30") });
            searchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("30") });

            var keywordSearchBar = new SearchBar
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetColumn(keywordSearchBar, 0);
            keywordSearchBar.SetDynamicResource(VisualElement.StyleProperty, "SearchBarStyle");
            keywordSearchBar.SetBinding(SearchBar.SearchCommandProperty, new Binding("SearchCommand"));
            keywordSearchBar.SetDynamicResource(SearchBar.PlaceholderColorProperty, "PlaceholderTextColor");
            keywordSearchBar.Placeholder = "Type keyword to search";
            keywordSearchBar.IsSpellCheckEnabled = true;
            keywordSearchBar.BackgroundColor = Color.Transparent;
            keywordSearchBar.SetBinding(SearchBar.TextProperty, new Binding("Keyword"));
            searchGrid.Children.Add(keywordSearchBar);

            var filterButton = new ImageButton
            {
                WidthRequest = 30,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(filterButton, 1);
            filterButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowSubjectFilter", source: this));
            filterButton.BorderColor = Color.Transparent;
            filterButton.Scale = 0.8;
            filterButton.Clicked += btnFilterClicked;
            filterButton.Source = new FontImageSource
            {
                Glyph = Icon.Filter,
                Color = Color.CornflowerBlue,
                Size = 18,
                FontFamily = faFamily
            };
            searchGrid.Children.Add(filterButton);

            var cancelFilterButton = new ImageButton
            {
                WidthRequest = 30,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Center,
                BorderColor = Color.Transparent,
                Scale = 0.8
            };
            Grid.SetColumn(cancelFilterButton, 2);
            cancelFilterButton.Clicked += btnCancelFilterClicked;
            cancelFilterButton.Source = new FontImageSource
            {
                Glyph = Icon.Times,
                Color = Color.IndianRed,
                Size = 18,
                FontFamily = faFamily
            };
            searchGrid.Children.Add(cancelFilterButton);

            rootStack.Children.Add(searchGrid);

            var contentGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var refresh = new RefreshView();
            refreshView = refresh;
            if (refresh.StyleId == null)
                refresh.StyleId = "refreshView";
            refresh.SetBinding(RefreshView.CommandProperty, new Binding("SearchCommand"));
            refresh.SetBinding(RefreshView.IsRefreshingProperty, new Binding("IsBusy", BindingMode.OneWay));
            refresh.RefreshColor = Color.Orange;
            refresh.SetDynamicResource(VisualElement.BackgroundColorProperty, "ControlBackgroundColor");

            var itemsView = new CollectionView();
            ItemsListView = itemsView;
            if (itemsView.StyleId == null)
                itemsView.StyleId = "ItemsListView";
            itemsView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("Items"));
            itemsView.VerticalOptions = LayoutOptions.FillAndExpand;
            itemsView.SelectionMode = SelectionMode.None;
            itemsView.ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepScrollOffset;
            itemsView.ItemSizingStrategy = ItemSizingStrategy.MeasureAllItems;
            itemsView.RemainingItemsThreshold = 5;
            itemsView.SetBinding(ItemsView.RemainingItemsThresholdReachedCommandProperty, new Binding("LoadMoreCommand"));
            itemsView.ItemTemplate = entityDataTemplateSelector;

            var commonStates = new VisualStateGroup { Name = "CommonStates" };
            commonStates.States.Add(new VisualState { Name = "Normal" });
            var selectedState = new VisualState { Name = "Selected" };
            selectedState.Setters.Add(new Setter
            {
                Property = VisualElement.BackgroundColorProperty,
                Value = new DynamicResource("SelectionColor")
            });
            commonStates.States.Add(selectedState);
            var visualStateGroups = new VisualStateGroupList();
            visualStateGroups.Add(commonStates);
            VisualStateManager.SetVisualStateGroups(itemsView, visualStateGroups);

            itemsView.ItemsLayout = new GridItemsLayout(ItemsLayoutOrientation.Vertical) { Span = 1 };

            var emptyGrid = new Grid();
            var emptyStack = new StackLayout();
            var emptyLabel = new Label
            {
                Text = "Please modify your search criteria or swipe down to refresh",
                Padding = new Thickness(5),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            emptyLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryMedium");
            emptyStack.Children.Add(emptyLabel);
            emptyGrid.Children.Add(emptyStack);

            var emptyBusyIndicator = new ActivityIndicator();
            emptyBusyIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy") { FallbackValue = "true" });
            emptyBusyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsBusy") { FallbackValue = "true" });
            emptyBusyIndicator.HeightRequest = 50;
            emptyBusyIndicator.WidthRequest = 50;
            emptyBusyIndicator.Color = Color.Orange;
            emptyBusyIndicator.HorizontalOptions = LayoutOptions.Center;
            emptyBusyIndicator.VerticalOptions = LayoutOptions.Center;
            emptyGrid.Children.Add(emptyBusyIndicator);

            itemsView.EmptyView = emptyGrid;
            refresh.Content = itemsView;
            contentGrid.Children.Add(refresh);

            var busyIndicator = new ActivityIndicator();
            busyIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy", source: this));
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsBusy", source: this));
            busyIndicator.HeightRequest = 50;
            busyIndicator.WidthRequest = 50;
            busyIndicator.Color = Color.Orange;
            busyIndicator.HorizontalOptions = LayoutOptions.Center;
            busyIndicator.VerticalOptions = LayoutOptions.Center;
            contentGrid.Children.Add(busyIndicator);

            rootStack.Children.Add(contentGrid);
            Content = rootStack;
        }
    }
}
