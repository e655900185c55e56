/*
 * Builds this view's layout in code: four item templates behind one selector, a keyword search bar
 * with filter buttons, and a swipeable list that loads more items on demand.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using QRMobile.Helpers;
using QRMobile.Infrastructure;
using QRMobile.Services;
using QRMobile.ViewModels;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.DataControls.ListView;
using Telerik.XamarinForms.DataControls;
using Telerik.XamarinForms.Common;

using Xamarin.Forms;

namespace QRMobile.Views
{
    public partial class EntityListView2 : ContentView, IEntityListDelegates
    {
        /// <summary>
        /// The busy spinner sits inside the empty-state grid, which is hidden while HasItems is
        /// true, so the spinner shows only when the list is empty.
        /// </summary>
        private void InitializeComponent()
        {
            object StaticResource(string key) =>
                Resources.TryGetValue(key, out var value) ? value : Application.Current.Resources[key];

            searchView = this;

            var resources = new ResourceDictionary();
            Resources = resources;
            resources.MergedWith = typeof(QRMobile.Styles.DefaultStyles);

            var announcementTemplate = new DataTemplate(() => new AnnouncementTemplateLoader
            {
                root = this,
                parentValues = new object[] { resources, this }
            }.LoadDataTemplate());
            resources.Add("AnnouncementTemplate", announcementTemplate);

            var entityTemplate = new DataTemplate(() => new EntityTemplateLoader
            {
                root = this,
                parentValues = new object[] { resources, this }
            }.LoadDataTemplate());
            resources.Add("EntityTemplate", entityTemplate);

            var anyTemplate = new DataTemplate(() => new AnyTemplateLoader
            {
                root = this,
                parentValues = new object[] { resources, this }
            }.LoadDataTemplate());
            resources.Add("AnyTemplate", anyTemplate);

            var ruleTemplate = new DataTemplate(() => new RuleTemplateLoader
            {
                root = this,
                parentValues = new object[] { resources, this }
            }.LoadDataTemplate());
            resources.Add("RuleTemplate", ruleTemplate);

            var entitySelector = new EntityDataTemplateSelector
            {
                EntityTemplate = (DataTemplate)resources["EntityTemplate"],
                AnnouncementTemplate = (DataTemplate)resources["AnnouncementTemplate"],
                RuleTemplate = (DataTemplate)resources["RuleTemplate"],
                AnyTemplate = (DataTemplate)resources["AnyTemplate"]
            };
            resources.Add("EntitySelector", entitySelector);

            var rootGrid = new Grid();
            rootGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "ControlBackgroundColor");
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            searchBar = new Grid
            {
                ColumnSpacing = 0,
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(searchBar, 0);
            searchBar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            searchBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
            searchBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
            searchBar.RowDefinitions.Add(new RowDefinition());

            var keywordSearchBar = new SearchBar
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Placeholder = "Type keyword to search",
                IsSpellCheckEnabled = true,
                BackgroundColor = Color.Transparent
            };
            Grid.SetColumn(keywordSearchBar, 0);
            keywordSearchBar.SetDynamicResource(VisualElement.StyleProperty, "SearchBarStyle");
            keywordSearchBar.SetBinding(SearchBar.SearchCommandProperty, "SearchCommand");
            keywordSearchBar.SetDynamicResource(SearchBar.PlaceholderColorProperty, "PlaceholderTextColor");
            keywordSearchBar.SetBinding(SearchBar.TextProperty, "Keyword");
            searchBar.Children.Add(keywordSearchBar);

            var filterButton = new ImageButton
            {
                WidthRequest = 30,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Center,
                BorderColor = Color.Transparent,
                Scale = 0.7,
                Source = new FontImageSource
                {
                    Glyph = CustomControls.Icon.Filter,
                    Color = Color.CornflowerBlue,
                    Size = 18,
                    FontFamily = (string)StaticResource("FAFamily")
                }
            };
            Grid.SetColumn(filterButton, 1);
            filterButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowSubjectFilter", source: this));
            filterButton.Clicked += btnFilterClicked;
            searchBar.Children.Add(filterButton);

            var cancelFilterButton = new ImageButton
            {
                WidthRequest = 30,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Center,
                BorderColor = Color.Transparent,
                Scale = 0.7,
                Source = new FontImageSource
                {
                    Glyph = CustomControls.Icon.Times,
                    Color = Color.IndianRed,
                    Size = 18,
                    FontFamily = (string)StaticResource("FAFamily")
                }
            };
            Grid.SetColumn(cancelFilterButton, 2);
            cancelFilterButton.Clicked += btnCancelFilterClicked;
            searchBar.Children.Add(cancelFilterButton);

            rootGrid.Children.Add(searchBar);

            ItemsListView = new RadListView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                SelectionMode = Telerik.XamarinForms.DataControls.ListView.SelectionMode.None,
                IsLoadOnDemandEnabled = true,
                IsPullToRefreshEnabled = true,
                LoadOnDemandMode = LoadOnDemandMode.Automatic,
                LoadOnDemandBufferItemsCount = 10,
                IsItemSwipeEnabled = true,
                SwipeOffset = new Thickness(70, 0, 70, 0),
                SwipeThreshold = 50,
                ItemTemplateSelector = entitySelector,
                Margin = new Thickness(1, 0, 1, 0)
            };
            Grid.SetRow(ItemsListView, 1);
            ItemsListView.SetBinding(RadListView.ItemsSourceProperty, "Items");
            ItemsListView.SetDynamicResource(VisualElement.BackgroundColorProperty, "ControlBackgroundColor");
            ItemsListView.LoadOnDemand += ItemsListView_LoadOnDemand;
            ItemsListView.RefreshRequested += RefreshRequested;

            var commonStates = new VisualStateGroup { Name = "CommonStates" };
            commonStates.States.Add(new VisualState { Name = "Normal" });
            var selectedState = new VisualState { Name = "Selected" };
            selectedState.Setters.Add(new Setter
            {
                Property = VisualElement.BackgroundColorProperty,
                Value = new Xamarin.Forms.Internals.DynamicResource("SelectionColor")
            });
            commonStates.States.Add(selectedState);
            VisualStateManager.SetVisualStateGroups(ItemsListView, new VisualStateGroupList { commonStates });

            var swipeContentTemplate = new DataTemplate(() => new SwipeContentTemplateLoader
            {
                root = this,
                parentValues = new object[] { ItemsListView, rootGrid, this }
            }.LoadDataTemplate());
            ItemsListView.SetValue(RadListView.ItemSwipeContentTemplateProperty, swipeContentTemplate);

            rootGrid.Children.Add(ItemsListView);

            var emptyStateGrid = new Grid();
            Grid.SetRow(emptyStateGrid, 1);
            emptyStateGrid.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("HasItems", converter: (IValueConverter)StaticResource("Not")));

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

            var emptyStack = new StackLayout();
            emptyStack.Children.Add(emptyLabel);
            emptyStateGrid.Children.Add(emptyStack);

            var busyIndicator = new ActivityIndicator
            {
                HeightRequest = 50,
                WidthRequest = 50,
                Color = Color.Orange,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            busyIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy") { FallbackValue = "true" });
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsBusy") { FallbackValue = "true" });
            emptyStateGrid.Children.Add(busyIndicator);

            rootGrid.Children.Add(emptyStateGrid);

            Content = rootGrid;
        }
    }
}
