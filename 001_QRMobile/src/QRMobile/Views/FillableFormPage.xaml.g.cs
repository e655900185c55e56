#pragma warning disable 1591

namespace QRMobile.Views {
    using Xamarin.Forms;
    using listView = Telerik.XamarinForms.DataControls.ListView;

    public partial class FillableFormPage : ContentPageBase {

        private sealed partial class jl {

            internal object LoadDataTemplate() {
                var cell = new listView.ListViewTemplateCell();

                var grid = new Grid();
                grid.Padding = new Thickness(2D);
                grid.RowDefinitions.Add(new RowDefinition());
                grid.RowDefinitions.Add(new RowDefinition());

                var stackLayout = new StackLayout();
                stackLayout.Orientation = StackOrientation.Horizontal;
                stackLayout.SetValue(Grid.RowProperty, 0);

                var label = new Label();
                label.SetBinding(Label.TextProperty, "Model.Title");
                stackLayout.Children.Add(label);

                var label1 = new Label();
                label1.Text = "* (Required)";
                label1.TextColor = Color.Red;
                label1.LineBreakMode = LineBreakMode.WordWrap;
                label1.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
                label1.SetBinding(VisualElement.IsVisibleProperty, "Model.IsRequired");
                stackLayout.Children.Add(label1);

                var label2 = new Label();
                label2.Text = "(Optional)";
                label2.TextColor = Color.Gray;
                label2.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
                label2.SetBinding(VisualElement.IsVisibleProperty, new Binding("Model.IsRequired", converter: FindResource("Not") as IValueConverter));
                stackLayout.Children.Add(label2);

                grid.Children.Add(stackLayout);

                var dateLayout = new StackLayout();
                dateLayout.SetValue(Grid.RowProperty, 1);

                var datePicker = new DatePicker();
                datePicker.SetBinding(DatePicker.DateProperty, "Date");
                datePicker.SetDynamicResource(VisualElement.BackgroundColorProperty, "ControlBackgroundColor");
                datePicker.SetDynamicResource(DatePicker.TextColorProperty, "TextColor");
                datePicker.SetDynamicResource(DatePicker.FontSizeProperty, "ShortTitleFontSize");
                dateLayout.Children.Add(datePicker);

                grid.Children.Add(dateLayout);

                cell.View = grid;
                return cell;
            }

            private object FindResource(string key) {
                if (parentValues != null) {
                    foreach (var parent in parentValues) {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                            return value;
                    }
                }

                var appResources = Application.Current?.Resources;
                if (appResources != null && appResources.TryGetValue(key, out var appValue))
                    return appValue;

                return null;
            }
        }
    }
}

#pragma warning restore 1591
