#pragma warning disable 1591

namespace QRMobile.Views {
    using Xamarin.Forms;
    using listView = Telerik.XamarinForms.DataControls.ListView;

    public partial class FillableFormPage : ContentPageBase {

        private FillableFormPage page;
        private ContentView badgeView;
        private ScrollView contentView;
        private Telerik.XamarinForms.Input.RadButton btnDownloadForm;

        private sealed partial class DateFormFieldTemplate {
            internal object[] parentValues;
            internal FillableFormPage root;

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

        private sealed partial class TextFormFieldTemplate {
            internal object[] parentValues;
            internal FillableFormPage root;

            internal object LoadDataTemplate() {
                var entry = new Telerik.XamarinForms.Input.RadEntry();
                entry.SetBinding(Telerik.XamarinForms.Input.RadEntry.TextProperty, "Value");
                return FieldCell(entry, parentValues);
            }
        }

        private sealed partial class BoolFormFieldTemplate {
            internal object[] parentValues;
            internal FillableFormPage root;

            internal object LoadDataTemplate() {
                var checkBox = new Telerik.XamarinForms.Primitives.RadCheckBox();
                checkBox.SetBinding(Telerik.XamarinForms.Primitives.RadCheckBox.IsCheckedProperty, "Checked");
                return FieldCell(checkBox, parentValues);
            }
        }

        private sealed partial class NumericFormFieldTemplate {
            internal object[] parentValues;
            internal FillableFormPage root;

            internal object LoadDataTemplate() {
                var entry = new Entry { Keyboard = Keyboard.Numeric };
                entry.SetBinding(Entry.TextProperty, "NumValue");
                return FieldCell(entry, parentValues);
            }
        }

        /// <summary>A field's cell: its title with "* (Required)" or "(Optional)", and its editor below.</summary>
        static listView.ListViewTemplateCell FieldCell(View editor, object[] parentValues) {
            object notConverter = null;
            foreach (var parent in parentValues ?? new object[0])
                if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue("Not", out notConverter))
                    break;
            if (notConverter == null)
                Application.Current?.Resources?.TryGetValue("Not", out notConverter);

            var title = new Label();
            title.SetBinding(Label.TextProperty, "Model.Title");
            var required = new Label { Text = "* (Required)", TextColor = Color.Red, LineBreakMode = LineBreakMode.WordWrap, FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)) };
            required.SetBinding(VisualElement.IsVisibleProperty, "Model.IsRequired");
            var optional = new Label { Text = "(Optional)", TextColor = Color.Gray, FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)) };
            optional.SetBinding(VisualElement.IsVisibleProperty, new Binding("Model.IsRequired", converter: notConverter as IValueConverter));
            var header = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { title, required, optional } };
            Grid.SetRow(header, 0);

            var editorLayout = new StackLayout { Children = { editor } };
            Grid.SetRow(editorLayout, 1);

            var grid = new Grid { Padding = new Thickness(2D), RowDefinitions = { new RowDefinition(), new RowDefinition() }, Children = { header, editorLayout } };
            return new listView.ListViewTemplateCell { View = grid };
        }
    }
}

#pragma warning restore 1591
