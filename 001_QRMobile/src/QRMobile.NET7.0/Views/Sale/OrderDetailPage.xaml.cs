/*
 * Builds a list-item template by hand: a four-column grid whose top row shows an item's TitleCode,
 * Name, Quantity and NetPrice, with a thin separator line in the row beneath. Fonts and colours
 * are dynamic resources, so they follow later changes to those resource keys. The price is
 * formatted by a converter stored under "D2C", looked up first in the resources of the
 * VisualElements in parentValues and then in the application resources.
 */
using System.Linq;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views {
  public partial class OrderDetailPage : ContentPageBase {
    private sealed partial class pg {
      /// <summary>
      /// Creates a new Grid on every call, so list items never share controls. The bindings have no
      /// source of their own and resolve against the grid's BindingContext.
      /// </summary>
      internal object LoadDataTemplate() {
        Grid grid = new Grid();
        grid.Padding = new Thickness(5d);

        // Fixed columns of 100, 50 and 100 leave the rest to the Name column. For example, a
        // 360-wide grid minus 10 of padding leaves 350, and 350 minus 250 gives Name 100.
        ColumnDefinition columnDefinition = new ColumnDefinition();
        columnDefinition.Width = new GridLength(100d);
        grid.ColumnDefinitions.Add(columnDefinition);
        ColumnDefinition columnDefinition2 = new ColumnDefinition();
        columnDefinition2.Width = GridLength.Star;
        grid.ColumnDefinitions.Add(columnDefinition2);
        ColumnDefinition columnDefinition3 = new ColumnDefinition();
        columnDefinition3.Width = new GridLength(50d);
        grid.ColumnDefinitions.Add(columnDefinition3);
        ColumnDefinition columnDefinition4 = new ColumnDefinition();
        columnDefinition4.Width = new GridLength(100d);
        grid.ColumnDefinitions.Add(columnDefinition4);

        // Row 0 sizes to its labels. Row 1 is 1 unit tall and holds only the separator.
        RowDefinition rowDefinition = new RowDefinition();
        rowDefinition.Height = GridLength.Auto;
        grid.RowDefinitions.Add(rowDefinition);
        RowDefinition rowDefinition2 = new RowDefinition();
        rowDefinition2.Height = new GridLength(1d);
        grid.RowDefinitions.Add(rowDefinition2);

        // SetRow is not called on the labels, so they stay in the default row 0.
        Label label = new Label();
        label.VerticalOptions = LayoutOptions.Center;
        Grid.SetColumn(label, 0);
        label.HorizontalTextAlignment = TextAlignment.Start;
        label.HorizontalOptions = LayoutOptions.Start;
        label.SetDynamicResource(Label.FontSizeProperty, "ShortTitleFontSize");
        label.SetBinding(Label.TextProperty, "TitleCode");
        grid.Children.Add(label);

        Label label2 = new Label();
        label2.VerticalOptions = LayoutOptions.Center;
        Grid.SetColumn(label2, 1);
        label2.HorizontalTextAlignment = TextAlignment.Start;
        label2.HorizontalOptions = LayoutOptions.Start;
        label2.SetDynamicResource(Label.FontSizeProperty, "ShortTitleFontSize");
        label2.LineBreakMode = LineBreakMode.WordWrap;
        label2.SetBinding(Label.TextProperty, "Name");
        grid.Children.Add(label2);

        Label label3 = new Label();
        label3.VerticalOptions = LayoutOptions.Center;
        Grid.SetColumn(label3, 2);
        label3.HorizontalTextAlignment = TextAlignment.Center;
        label3.SetDynamicResource(Label.FontSizeProperty, "ShortTitleFontSize");
        label3.LineBreakMode = LineBreakMode.WordWrap;
        label3.SetBinding(Label.TextProperty, "Quantity");
        grid.Children.Add(label3);

        Label label4 = new Label();
        label4.VerticalOptions = LayoutOptions.Center;
        Grid.SetColumn(label4, 3);
        label4.HorizontalTextAlignment = TextAlignment.End;
        label4.SetDynamicResource(Label.TextColorProperty, "PriceColor");
        label4.SetDynamicResource(Label.FontSizeProperty, "ShortTitleFontSize");
        label4.LineBreakMode = LineBreakMode.WordWrap;
        // The search stops at the first parent whose own Resources contain "D2C", and parents
        // without it are skipped. If no parent has it, the application resources are tried.
        object converter = null;
        if (parentValues != null) {
          foreach (VisualElement parent in parentValues.OfType<VisualElement>()) {
            if (parent.Resources != null && parent.Resources.TryGetValue("D2C", out converter))
              break;
          }
        }
        if (converter == null && Application.Current != null)
          Application.Current.Resources.TryGetValue("D2C", out converter);
        // If no converter was found, or the stored value is not an IValueConverter, the cast gives
        // null and NetPrice is shown without conversion.
        Binding bindingWithConverter = new Binding("NetPrice", converter: converter as IValueConverter);
        label4.SetBinding(Label.TextProperty, bindingWithConverter);
        grid.Children.Add(label4);

        // The separator spans all four columns and requests height 1 to fill row 1.
        BoxView boxView = new BoxView();
        boxView.SetDynamicResource(BoxView.ColorProperty, "ScoreColor");
        Grid.SetRow(boxView, 1);
        Grid.SetColumn(boxView, 0);
        Grid.SetColumnSpan(boxView, 4);
        boxView.HeightRequest = 1.0;
        boxView.HorizontalOptions = LayoutOptions.FillAndExpand;
        boxView.VerticalOptions = LayoutOptions.End;
        grid.Children.Add(boxView);

        return grid;
      }
    }
  }
}
