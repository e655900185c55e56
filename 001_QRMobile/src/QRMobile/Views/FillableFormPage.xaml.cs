/*
 * Builds the fillable form page in code, with a title bar, a header, a scroll area and a download
 * button, and binds it to a FillableFormViewModel that is refreshed as soon as the page is
 * constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using QRMobile.ViewModels;
using QRModels.ViewModels;
using QRMobile.Helpers;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Input.DataForm;
using Telerik.XamarinForms.Primitives;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FillableFormPage : ContentPageBase
    {
        FillableFormViewModel  viewModel;
        public FillableFormPage(Taltevo.CommonTypes.Types.FillableForm form)
        {
            InitializeComponent();

            BindingContext = Form = viewModel = new FillableFormViewModel(form);
            // The callback is set before the refresh runs, so it is already in place if the
            // refresh raises it.
            Form.OnInitialized = AddFormToUi;
            Form.RefreshCommand.Execute(null);
        }

        private void InitializeComponent()
        {
            page = this;
            this.SetDynamicResource(BackgroundColorProperty, "ControlBackgroundColor");

            // Shell title bar
            var titleLabel = new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                FontSize = (double)LookupStaticResource("ShortTitleFontSize"),
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center
            };
            titleLabel.SetBinding(Label.TextProperty, "Model.Title");

            var titleStack = new StackLayout
            {
                Padding = new Thickness(2),
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal
            };
            Grid.SetColumn(titleStack, 0);
            titleStack.Children.Add(titleLabel);

            badgeView = new ContentView
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(badgeView, 1);

            var titleGrid = new Grid();
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            titleGrid.Children.Add(titleStack);
            titleGrid.Children.Add(badgeView);
            Shell.SetTitleView(this, titleGrid);

            // Field templates
            var textFormField = new DataTemplate();
            ((IDataTemplate)textFormField).LoadTemplate = new TextFormFieldTemplate { parentValues = new object[] { textFormField, this }, root = this }.LoadDataTemplate;
            Resources.Add("TextFormField", textFormField);

            var boolFormField = new DataTemplate();
            ((IDataTemplate)boolFormField).LoadTemplate = new BoolFormFieldTemplate { parentValues = new object[] { boolFormField, this }, root = this }.LoadDataTemplate;
            Resources.Add("BoolFormField", boolFormField);

            var numericFormField = new DataTemplate();
            ((IDataTemplate)numericFormField).LoadTemplate = new NumericFormFieldTemplate { parentValues = new object[] { numericFormField, this }, root = this }.LoadDataTemplate;
            Resources.Add("NumericFormField", numericFormField);

            var selectFormField = new DataTemplate();
            ((IDataTemplate)selectFormField).LoadTemplate = new SelectFormFieldTemplate { parentValues = new object[] { selectFormField, this }, root = this }.LoadDataTemplate;
            Resources.Add("SelectFormField", selectFormField);

            var dateFormField = new DataTemplate();
            ((IDataTemplate)dateFormField).LoadTemplate = new DateFormFieldTemplate { parentValues = new object[] { dateFormField, this }, root = this }.LoadDataTemplate;
            Resources.Add("DateFormField", dateFormField);

            var formFieldSelector = new FormFieldDataTemplateSelector
            {
                BooleanTemplate = boolFormField,
                DropDownTemplate = selectFormField,
                NumberTemplate = numericFormField,
                TextTemplate = textFormField
            };
            Resources.Add("FFSelector", formFieldSelector);

            var groupHeaderStyle = new DataFormGroupHeaderStyle
            {
                Background = Color.WhiteSmoke,
                Foreground = Color.Black,
                Height = 60,
                Padding = new Thickness(20),
                TextAlignment = TextAlignment.Center
            };
            Resources.Add("DFGroupHeaderStyle", groupHeaderStyle);
            Resources.Add("HeaderStyleSelector", new DataFormGroupHeaderStyleSelector { HeaderStyle = groupHeaderStyle });

            // Page content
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

            var mainGrid = new Grid();
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });

            var headerBorder = new RadBorder
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HeightRequest = 60,
                CornerRadius = new Thickness(5),
                Margin = new Thickness(5)
            };
            headerBorder.SetDynamicResource(BackgroundColorProperty, "FlyoutHeaderItemBackgroundColor");
            Grid.SetRow(headerBorder, 0);

            var headerGrid = new Grid();
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition());

            var subjectImage = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 25,
                HeightRequest = 25
            };
            subjectImage.SetBinding(Image.SourceProperty, new Binding("Model.SubjectID", converter: (IValueConverter)LookupStaticResource("S2I")));
            Grid.SetColumn(subjectImage, 0);
            headerGrid.Children.Add(subjectImage);

            var headerTitle = new Label
            {
                FontSize = (double)LookupStaticResource("ShortTitleFontSize"),
                LineBreakMode = LineBreakMode.WordWrap,
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Start
            };
            headerTitle.SetBinding(Label.TextProperty, "Model.Title");
            Grid.SetColumn(headerTitle, 1);
            headerGrid.Children.Add(headerTitle);

            headerBorder.Content = headerGrid;
            mainGrid.Children.Add(headerBorder);

            contentView = new ScrollView();
            Grid.SetRow(contentView, 1);
            mainGrid.Children.Add(contentView);

            btnDownloadForm = new RadButton
            {
                Text = "Download Form",
                Margin = new Thickness(5)
            };
            Grid.SetRow(btnDownloadForm, 2);
            btnDownloadForm.SetDynamicResource(Button.TextColorProperty, "DefaultButtonTextColor");
            btnDownloadForm.SetDynamicResource(BackgroundColorProperty, "DefaultButtonColor");
            btnDownloadForm.Clicked += btnDownloadForm_Clicked;
            mainGrid.Children.Add(btnDownloadForm);

            busyIndicator.Content = mainGrid;

            var rootLayout = new StackLayout();
            rootLayout.Children.Add(busyIndicator);
            Content = rootLayout;
        }

        /// <summary>
        /// Page resources are checked first, and keys the page never adds, such as "S2I" and
        /// "ShortTitleFontSize", fall back to application resources.
        /// </summary>
        object LookupStaticResource(string key)
        {
            if (Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
