/*
 * Builds the order detail screen in code: bound order fields, an address row, item and payment
 * lists, and track, change-address and cancel buttons whose visibility is bound, all inside a busy
 * indicator tied to the page's IsBusy. Button clicks call methods on the OrderViewModel.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Primitives;

using QRMobile.CustomControls;
using QRMobile.ViewModels;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderDetailPage : ContentPageBase
    {
        public OrderDetailPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Most bindings use paths relative to BindingContext, so they stay empty until it is set;
        /// only the busy indicator binds to the page itself.
        /// </summary>
        private void InitializeComponent()
        {
            page = this;
            SetDynamicResource(BackgroundColorProperty, "ControlBackgroundColor");

            // Title bar
            var titleLabel = new Label
            {
                FontSize = (double)Application.Current.Resources["ShortTitleFontSize"],
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center
            };
            titleLabel.SetBinding(Label.TextProperty, "Title");

            var titleStack = new StackLayout
            {
                Padding = new Thickness(2),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(titleStack, 0);
            titleStack.Children.Add(titleLabel);

            var titleGrid = new Grid();
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
            titleGrid.Children.Add(titleStack);
            Shell.SetTitleView(this, titleGrid);

            // Containers
            var busyIndicator = new RadBusyIndicator
            {
                AnimationContentColor = Color.Orange,
                AnimationContentHeightRequest = 50,
                AnimationContentWidthRequest = 50,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                AnimationType = AnimationType.Animation10
            };
            busyIndicator.SetBinding(RadBusyIndicator.IsBusyProperty, new Binding("IsBusy", source: this));

            var contentStack = new StackLayout();

            var tableView = new ColoredTableView
            {
                Intent = TableIntent.Data,
                HasUnevenRows = true,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            tableView.SetDynamicResource(ColoredTableView.GroupHeaderColorProperty, "HeadingTextColor");
            tableView.SetDynamicResource(ColoredTableView.DividerColorProperty, "ScoreColor");
            tableView.SetDynamicResource(BackgroundColorProperty, "ControlBackgroundColor");

            var tableRoot = new TableRoot();

            var section = new TableSection { Title = "Order Information" };
            ((IDynamicResourceHandler)section).SetDynamicResource(TableSectionBase.TextColorProperty, "HeadingTextColor");

            TextCell CreateInfoCell(string text, string detailPath)
            {
                var cell = new TextCell { Text = text };
                cell.SetBinding(TextCell.DetailProperty, detailPath);
                cell.SetDynamicResource(TextCell.TextColorProperty, "HeadingTextColor");
                cell.SetDynamicResource(TextCell.DetailColorProperty, "TextColor");
                return cell;
            }

            section.Add(CreateInfoCell("Code", "Code"));
            section.Add(CreateInfoCell("Customer Name", "CustomerName"));
            section.Add(CreateInfoCell("Date", "OrderDate"));
            section.Add(CreateInfoCell("Shipping Mode", "ShippingMode"));

            // Shipping address
            var addressCaption = new Label
            {
                Text = "Shipping Address",
                Margin = new Thickness(18, 5, 5, 0),
                FontAttributes = FontAttributes.Bold,
                FontFamily = "Arial"
            };
            addressCaption.SetDynamicResource(Label.TextColorProperty, "HeadingTextColor");

            var addressLabel = new Label
            {
                TextType = TextType.Html,
                Margin = new Thickness(18, 5, 5, 0)
            };
            addressLabel.SetBinding(Label.TextProperty, "ShippingAddress");
            addressLabel.SetDynamicResource(Label.TextColorProperty, "TextColor");
            addressLabel.SetDynamicResource(Label.FontSizeProperty, "ContentTitleFontSize");

            var addressText = new StackLayout { Spacing = 0 };
            addressText.Children.Add(addressCaption);
            addressText.Children.Add(addressLabel);

            btnUpdateAddress = new RadButton
            {
                Text = "Change",
                StyleId = "btnUpdateAddress",
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            btnUpdateAddress.SetDynamicResource(BackgroundColorProperty, "NavigationSecondary");
            btnUpdateAddress.SetBinding(IsVisibleProperty, "CanChangeAddress");
            btnUpdateAddress.SetDynamicResource(Button.TextColorProperty, "SecondaryButtonTextColor");
            btnUpdateAddress.Clicked += btnUpdateAddress_Clicked;

            var addressRow = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            addressRow.Children.Add(addressText);
            addressRow.Children.Add(btnUpdateAddress);

            var addressGrid = new Grid();
            addressGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            addressGrid.Children.Add(addressRow);

            section.Add(new ViewCell { Height = 150, View = addressGrid });

            section.Add(CreateInfoCell("Amount", "TotalAmount"));
            section.Add(CreateInfoCell("Status", "Status"));
            section.Add(CreateInfoCell("Dispatched On", "DispatchedOn"));

            // Dispatch details
            btnTrack = new RadButton
            {
                Text = "View Dispatch Details",
                StyleId = "btnTrack",
                Margin = new Thickness(5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontFamily = "Arial"
            };
            btnTrack.SetBinding(IsVisibleProperty, "CanTrack");
            btnTrack.SetDynamicResource(BackgroundColorProperty, "NavigationSecondary");
            btnTrack.SetDynamicResource(Button.TextColorProperty, "SecondaryButtonTextColor");
            btnTrack.Clicked += btnTrack_Clicked;

            var trackStack = new StackLayout
            {
                Margin = new Thickness(10),
                Orientation = StackOrientation.Horizontal
            };
            trackStack.Children.Add(btnTrack);

            var trackCell = new ViewCell { View = trackStack };
            section.Add(trackCell);

            // Ordered items
            var itemsStack = new StackLayout { Margin = new Thickness(10) };
            var itemsCell = new ViewCell();

            var itemsCaption = new Label
            {
                Text = "Ordered Items",
                FontAttributes = FontAttributes.Bold,
                Padding = new Thickness(5)
            };
            itemsCaption.SetDynamicResource(Label.TextColorProperty, "HeadingTextColor");
            itemsStack.Children.Add(itemsCaption);

            var itemsLayout = new StackLayout();
            itemsLayout.SetBinding(BindableLayout.ItemsSourceProperty, "Items");
            var itemsTemplate = new DataTemplate();
            var itemsLoader = new pg
            {
                parentValues = new object[] { itemsTemplate, itemsLayout, itemsStack, itemsCell, section, tableRoot, tableView, contentStack, busyIndicator, this },
                root = this
            };
            ((IDataTemplate)itemsTemplate).LoadTemplate = itemsLoader.LoadDataTemplate;
            BindableLayout.SetItemTemplate(itemsLayout, itemsTemplate);
            itemsStack.Children.Add(itemsLayout);

            itemsCell.View = itemsStack;
            section.Add(itemsCell);

            // Payment summary
            var paymentStack = new StackLayout { Margin = new Thickness(10) };
            var paymentCell = new ViewCell();

            var paymentCaption = new Label
            {
                Text = "Payment Summary",
                Padding = new Thickness(5),
                FontAttributes = FontAttributes.Bold
            };
            paymentCaption.SetDynamicResource(Label.TextColorProperty, "HeadingTextColor");
            paymentStack.Children.Add(paymentCaption);

            var paymentLayout = new StackLayout();
            paymentLayout.SetBinding(BindableLayout.ItemsSourceProperty, "PaymentSummary");
            var paymentTemplate = new DataTemplate();
            var paymentLoader = new ph
            {
                parentValues = new object[] { paymentTemplate, paymentLayout, paymentStack, paymentCell, section, tableRoot, tableView, contentStack, busyIndicator, this },
                root = this
            };
            ((IDataTemplate)paymentTemplate).LoadTemplate = paymentLoader.LoadDataTemplate;
            BindableLayout.SetItemTemplate(paymentLayout, paymentTemplate);
            paymentStack.Children.Add(paymentLayout);

            paymentCell.View = paymentStack;
            section.Add(paymentCell);

            // Cancel order
            btnCancel = new RadButton
            {
                Text = "Cancel Order",
                StyleId = "btnCancel",
                BackgroundColor = Color.IndianRed,
                Margin = new Thickness(10),
                CornerRadius = 5,
                TextColor = Color.White
            };
            btnCancel.SetBinding(IsVisibleProperty, "CanCancel");
            btnCancel.Clicked += btnCancel_Clicked;

            section.Add(new ViewCell { View = btnCancel });

            tableRoot.Add(section);
            tableView.Root = tableRoot;
            contentStack.Children.Add(tableView);
            busyIndicator.Content = contentStack;
            Content = busyIndicator;
        }

        /// <summary>
        /// Each handler casts BindingContext to OrderViewModel, so a click throws if the page is
        /// bound to anything else.
        /// </summary>
        private void btnUpdateAddress_Clicked(object sender, System.EventArgs e)
        {
            ((OrderViewModel)BindingContext).UpdateAddress();
        }

        private void btnTrack_Clicked(object sender, System.EventArgs e)
        {
            ((OrderViewModel)BindingContext).ViewDispatchDetails();
        }

        private void btnCancel_Clicked(object sender, System.EventArgs e)
        {
           ((OrderViewModel)BindingContext).CancelOrder();
        }
    }
}
