/*
 * Shows a list view whose items are grouped by date, each group under a gray date header, with a
 * grid placed above the list as its header. Tapping a group header opens a menu of actions for
 * that date's items. One action opens the shopping list with the items' ids; it is offered only
 * when the latest-first sort is active. The other shows the items' distinct search texts in an
 * alert. Most of the list callbacks are empty, and a refresh is passed on to the list's own
 * update.
 */
using HydraLib;
using QRMobile.Infrastructure;
using QRMobile.Models;
using QRMobile.ViewModels;
using QRModels;
using QRModels.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

#nullable enable

namespace QRMobile.Views
{
    /// <summary>
    /// Generates Grid for showing entity list in a specific way.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EntityListView2 : ContentView, IEntityListDelegates
    {
        /// <summary>
        /// Each group header is a label bound to the group object itself. The binding runs the
        /// GroupDateConverter first and then applies the yyyy-MM-dd format to what the converter
        /// returns.
        /// </summary>
        protected DataTemplate CreateGroupHeader()
        {
            return new DataTemplate(() =>
            {
                var fmt = "yyyy-MM-dd";
                var label = new Label()
                {
                    FontSize = 24,
                    BackgroundColor = Color.LightGray,
                    Padding = new Thickness(10.0, 5.0, 0, 5.0),
                    TextColor = Color.Black,
                    FontFamily = Settings.RobotoMedium,
                };
                label.SetBinding(
                    Label.TextProperty,
                    new Binding(
                        ".",
                        stringFormat: $"{{0:{fmt}}}",
                        converter: new GroupDateConverter()
                ));
                return label;
            });
        }

        /// <summary>
        /// Returns an empty grid that stretches across the view. Its width leaves 10 units of
        /// margin, so a screen width of 400 gives 390.
        /// </summary>
        protected Grid CreateSortButtons()
        {
            var grid = new Grid()
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            grid.WidthRequest = TargetScreenWidth - 10.0;
            return grid;

        }

        public DataTemplate? EntityTemplate { get; set; } = null;
        public DataTemplate? HeaderTemplate { get; set; } = null;

        /// <summary>
        /// The group header template must be set on the list before it renders, so it is assigned
        /// right after InitializeComponent.
        /// </summary>
        public EntityListView2()
        {
            InitializeComponent();
            PageCaption1.VerticalOptions = LayoutOptions.Start;
            entitylist.GroupHeaderTemplate = CreateGroupHeader();

            // The list header is HeaderTemplate when it is set, otherwise the sort-button grid.
            if (HeaderTemplate != null)
            {
                this.entitylist.Header = HeaderTemplate;
            }
            else
            this.entitylist.Header = CreateSortButtons();
        }

        public void OnListRefreshing(object dummy) { }
        public void OnListRefreshed(object dummy) { }
        public void OnScanningStarting() { }
        public void OnScanningStopped() { }

        public void OnItemSelected(object _item)
        {
        }

        public void OnItemTapped(object _item)
        {
        }

        public void OnItemTapped(object _item, bool changeVisual) { }

        public void OnScrolled(object sender, ItemsViewScrolledEventArgs e) { }

        /// <summary>
        /// Does nothing unless the tapped header's BindingContext is a DateTime. That date,
        /// converted by GetDateOnlyText, both selects the group and is passed to the options menu.
        /// </summary>
        public void OnGroupTapped(object s, EventArgs e)
        {
            Debug.WriteLine("OnGroupTapped");
            if (s is BindableObject boGroupHeader &&
                boGroupHeader.BindingContext is DateTime dateTime)
            {
                var groupDateFormat = QrUtilities.GetDateOnlyText(dateTime);
                List<ActionExListModel> actions = new List<ActionExListModel>();

                // The shopping-list action is added only when DefaultSort equals LATEST_FIRST. The
                // order-by-name action below is always added.
                if (queryPageState.DefaultSort == Preferences.LATEST_FIRST)
                {
                    actions.Add(new ActionExListModel()
                    {
                        Caption = AppTexts.UsePurchasingList,
                        Image = ActionExImageEnum.WorkBasket,
                        ActionEx = async (data) =>
                        {
                            var onScreenToken = groupDateFormat;
                            // Takes every group whose key Equals the date value and flattens their
                            // members into one list. If no key matches, the list is empty.
                            var items = entitylist
                                            .GroupedSource
                                            .Cast<IGrouping<object, object>>()
                                            .Where(g => g.Key.Equals(onScreenToken))
                                            .SelectMany(item => ((IEnumerable) item).OfType<object>())
                                            .ToList();
                            // Every item must implement IItemState, otherwise the cast throws. The
                            // ids are joined with Concatenated's default delimiter into the single
                            // string that QRItem receives.
                            var itemIds = items
                                            .Select(i => ((IItemState)i).Id.ToString())
                                            .Concatenated();
                            await App.CentralNavigator.PushAsync(
                                QrViewModelProxy.Shoppinglist, 
                                ModalPresentation.Default, 
                                new QRItem(itemIds));
                        }
                    });
                }

                actions.Add(new ActionExListModel()
                {
                    Caption = AppTexts.OrderByName,
                    Image = ActionExImageEnum.WorkBasket,
                    ActionEx = async (data) =>
                    {
                        var onScreenToken = groupDateFormat;
                        // Every item must be a vmBaseMeta, otherwise the cast throws. Duplicate
                        // search texts are dropped before they are joined one per line.
                        var items = entitylist
                                        .GroupedSource
                                        .Cast<IGrouping<object, object>>()
                                        .Where(g => g.Key.Equals(onScreenToken))
                                        .SelectMany(item => ((IEnumerable) item).OfType<object>())
                                        .Select(item => ((vmBaseMeta)item).SearchText)
                                        .Distinct()
                                        .Concatenated(delimiter:"\n");

                        await Application.Current.MainPage.DisplayAlert(AppTexts.TextsPageTitle, items, AppTexts.OkBtn);
                    }
                });

                // The actions are passed in the order they were added, so the shopping-list action
                // comes first when it is present.
                QrUtilities.ShowMoreUdOptions(groupDateFormat, null, actions);
            }
        }

        private void BtLastAdded_Pressed(object sender, EventArgs e)
        {

        }

        private void tlbarButtonMenu_Clicked(object sender, EventArgs e)
        {

        }

        private void tlbarButtonScan_Clicked(object sender, EventArgs e)
        {
            App.CentralNavigator.PushAsync(
                                     QrViewModelProxy.Scanner,
                                     ModalPresentation.Modal);
        }

        /// <summary>
        /// Explicit interface implementation, so it is reachable only through IEntityListDelegates.
        /// The refresh finishes when the list's own update completes.
        /// </summary>
        async Task IEntityListDelegates.ListRefreshing()
        {
            await entitylist.UpdateList();
        }
    }
}
