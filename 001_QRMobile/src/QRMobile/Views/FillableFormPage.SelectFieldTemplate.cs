/*
 * Builds the list view cell that shows a select-type form field as a two-row grid: a title row
 * with the field title and a required or optional marker, and a picker row over the field's valid
 * values. Converter resources are looked up through the parent elements first, falling back to the
 * application's resources.
 */
using QRLibrary;
using QRMobile.ViewModels;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class FillableFormPage : ContentPageBase
  {
    private sealed partial class SelectFormFieldTemplate
    {
      /// <summary>
      /// Searched in array order by FindResource, so an earlier element's resource shadows a later
      /// one with the same key.
      /// </summary>
      internal object[] parentValues;
      internal FillableFormPage root;

      internal object LoadDataTemplate()
      {
        var cell = new ListViewTemplateCell();

        var grid = new Grid { Padding = new Thickness(2d) };
        grid.RowDefinitions.Add(new RowDefinition());
        grid.RowDefinitions.Add(new RowDefinition());

        var titleLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
        Grid.SetRow(titleLayout, 0);

        var titleLabel = new Label();
        titleLabel.SetBinding(Label.TextProperty, "Model.Title");
        titleLayout.Children.Add(titleLabel);

        var requiredLabel = new Label
        {
          Text = "* (Required)",
          TextColor = Color.Red,
          LineBreakMode = LineBreakMode.WordWrap,
          FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label))
        };
        // Only one of the two markers is visible at a time: this one follows Model.IsRequired
        // directly, and the optional label below follows it through the "Not" converter.
        requiredLabel.SetBinding(VisualElement.IsVisibleProperty, "Model.IsRequired");
        titleLayout.Children.Add(requiredLabel);

        var optionalLabel = new Label
        {
          Text = "(Optional)",
          TextColor = Color.Gray,
          FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label))
        };
        optionalLabel.SetBinding(VisualElement.IsVisibleProperty,
          new Binding("Model.IsRequired", converter: (IValueConverter)FindResource("Not")));
        titleLayout.Children.Add(optionalLabel);

        grid.Children.Add(titleLayout);

        var pickerLayout = new StackLayout();
        Grid.SetRow(pickerLayout, 1);

        var picker = new Picker();
        picker.SetBinding(Picker.ItemsSourceProperty, "Model.ValidValues");
        picker.SetDynamicResource(VisualElement.BackgroundColorProperty, "ControlBackgroundColor");
        picker.SetDynamicResource(Picker.TextColorProperty, "TextColor");
        picker.SetDynamicResource(Picker.FontSizeProperty, "ShortTitleFontSize");
        picker.HorizontalTextAlignment = TextAlignment.Center;
        // Each item in Model.ValidValues shows its own Value property, while the selected-item
        // binding below targets Value on the cell's binding context rather than on an item.
        picker.ItemDisplayBinding = new Binding("Value");
        picker.SetBinding(Picker.SelectedItemProperty, "Value");
        pickerLayout.Children.Add(picker);

        grid.Children.Add(pickerLayout);

        cell.View = grid;
        return cell;
      }

      private object FindResource(string key)
      {
        if (parentValues != null)
        {
          foreach (var value in parentValues)
          {
            // Entries that are not visual elements, or that have no resources, are skipped.
            if (value is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var resource))
              return resource;
          }
        }
        // When no parent holds the key, the lookup falls back to this indexer, which throws if the
        // application has no resource under that key either.
        return Application.Current.Resources[key];
      }
    }
  }
}
