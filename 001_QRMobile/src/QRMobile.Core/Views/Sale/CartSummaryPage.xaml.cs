/*
 * Builds the three row templates for the cart summary page. Cart lines and the payment summary use
 * their own views, while due items get a two-column grid built in code.
 */
using Xamarin.Forms;


namespace QRMobile.Views
{
	public partial class CartSummaryPage : ContentPage
	{
		private DataTemplate CreateCartItemTemplate()
		{
			return new DataTemplate(() => new CartItemView());
		}

		private DataTemplate CreateDueItemTemplate()
		{
			// Each call of this factory builds a new grid, so every row gets its own labels bound
			// to that row's Item and DispatchDate.
			return new DataTemplate(() =>
			{
				var grid = new Grid { Padding = new Thickness(5) };
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
				// The date column is a fixed 100 units wide, and the star column takes the rest of
				// the row for the item text.
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });

				var itemLabel = new Label
				{
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.Start,
					FontAttributes = FontAttributes.Italic
				};
				// A dynamic resource, unlike a fixed colour, picks up later changes to
				// HeadingTextColor.
				itemLabel.SetDynamicResource(Label.TextColorProperty, "HeadingTextColor");
				itemLabel.SetBinding(Label.TextProperty, "Item");
				Grid.SetColumn(itemLabel, 0);
				grid.Children.Add(itemLabel);

				var dateLabel = new Label
				{
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.Start
				};
				// Shows a two-digit day, the abbreviated month name and a four-digit year, joined
				// by hyphens.
				dateLabel.SetBinding(Label.TextProperty, "DispatchDate", stringFormat: "{0:dd-MMM-yyyy}");
				Grid.SetColumn(dateLabel, 1);
				dateLabel.SetDynamicResource(Label.TextColorProperty, "TextColor");
				grid.Children.Add(dateLabel);

				return grid;
			});
		}

		private DataTemplate CreatePaymentSummaryTemplate()
		{
			return new DataTemplate(() => new PaymentSummaryView());
		}
	}
}
