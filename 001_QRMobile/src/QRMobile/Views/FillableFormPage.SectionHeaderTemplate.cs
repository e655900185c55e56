/*
 * Builds the data template for section headers: each item gets a two-row grid, with a title row
 * showing required or optional markers driven by Model.IsRequired, and below it an entry bound to
 * Value. The factory lambda creates fresh controls for every item.
 */
using QRMobile.Interfaces;
using QRMobile.Models;
using QRMobile.ViewModels;
using QRUtilities;
using QRUtilities.AI;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QRMobile.Helpers;
using Telerik.XamarinForms.DataControls.ListView;
using Telerik.XamarinForms.Input;
using QRModels.ViewModels;
using Utilities;

namespace QRMobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FillableFormPage : ContentPageBase
	{
		#region Template Methods
		private DataTemplate GetSectionHeaderTemplate()
        {
			return new DataTemplate(() =>
			{
				object notConverter;
				// Page resources are checked first and the application dictionary is the fallback;
				// if neither defines Not, notConverter stays null.
				if (!Resources.TryGetValue("Not", out notConverter))
					Application.Current.Resources.TryGetValue("Not", out notConverter);

				var titleLabel = new Label();
				titleLabel.SetBinding(Label.TextProperty, "Model.Title");

				var requiredLabel = new Label
				{
					Text = "* (Required)",
					TextColor = Color.Red,
					LineBreakMode = LineBreakMode.WordWrap,
					FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label))
				};
				requiredLabel.SetBinding(VisualElement.IsVisibleProperty, "Model.IsRequired");

				var optionalLabel = new Label
				{
					Text = "(Optional)",
					TextColor = Color.Gray,
					FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label))
				};
				// The converter inverts IsRequired so only one marker shows; with a null converter
				// the optional label binds the raw flag and appears alongside the required one.
				optionalLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Model.IsRequired", converter: notConverter as IValueConverter));

				var headerLayout = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Children = { titleLabel, requiredLabel, optionalLabel }
				};
				Grid.SetRow(headerLayout, 0);

				var valueEntry = new RadEntry();
				valueEntry.SetBinding(RadEntry.TextProperty, "Value");
				// A dynamic resource lets the background follow runtime changes to
				// ControlBackgroundColor.
				valueEntry.SetDynamicResource(VisualElement.BackgroundColorProperty, "ControlBackgroundColor");

				var valueLayout = new StackLayout
				{
					Children = { valueEntry }
				};
				Grid.SetRow(valueLayout, 1);

				return new Grid
				{
					Padding = new Thickness(2.0),
					RowDefinitions = { new RowDefinition(), new RowDefinition() },
					Children = { headerLayout, valueLayout }
				};
			});
		}
		#endregion
	}
}
