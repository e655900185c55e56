/*
 * Builds the action view for each item in the entity list: a three-column grid with a bookmark
 * button on the left, a download button on the right and an empty stretching middle. Both buttons
 * bind their commands against the item's binding context and pass that item as the parameter.
 * Their icons are font glyphs whose font family is looked up from resources.
 */
using Serilog;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QRModels.Models;
using QRModels.ViewModels;
using QRMobile.Infrastructure;
using OMTypes;
using Telerik.XamarinForms.ListView.Rendering;

namespace QRMobile.Views
{
	public partial class EntityListView2 : ContentView, IEntityListDelegates
	{
		/// <summary>
		/// Each read yields a new DataTemplate whose factory builds a fresh grid every time the
		/// template is instantiated.
		/// </summary>
		private DataTemplate ItemActionsTemplate => new DataTemplate(CreateItemActionsView);

		private object CreateItemActionsView()
		{
			var grid = new Grid
			{
				Margin = new Thickness(0),
				Padding = new Thickness(0),
				ColumnSpacing = 0,
				RowSpacing = 0
			};
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70) });
			// The star column takes the remaining width, which pins the two 70-unit columns to the
			// edges.
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70) });

			var bookmarkButton = new Button
			{
				BackgroundColor = Color.MediumVioletRed,
				FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Button)),
				TextColor = Color.White,
				WidthRequest = 70,
				ImageSource = CreateActionIcon(QRMobile.CustomControls.FAIcons.Star)
			};
			Grid.SetColumn(bookmarkButton, 0);
			bookmarkButton.SetBinding(Button.CommandProperty, "BookmarkCommand");
			// "." binds the parameter to the whole binding context, so the command receives the
			// item itself.
			bookmarkButton.SetBinding(Button.CommandParameterProperty, ".");
			grid.Children.Add(bookmarkButton);

			var downloadButton = new Button
			{
				BackgroundColor = Color.CornflowerBlue,
				TextColor = Color.White,
				WidthRequest = 70,
				ImageSource = CreateActionIcon(QRMobile.CustomControls.Icon.Downloads)
			};
			Grid.SetColumn(downloadButton, 2);
			downloadButton.SetBinding(Button.CommandProperty, "RequestDownloadCommand");
			downloadButton.SetBinding(Button.CommandParameterProperty, ".");
			grid.Children.Add(downloadButton);

			return grid;
		}

		private FontImageSource CreateActionIcon(string glyph)
		{
			return new FontImageSource
			{
				Glyph = glyph,
				FontFamily = GetIconFontFamily(),
				Size = 16,
				Color = Color.WhiteSmoke
			};
		}

		private string GetIconFontFamily()
		{
			// View resources win over application resources. If neither defines the key, or the
			// value is not a string, the method returns null and the icon uses the default font.
			if (Resources != null && Resources.TryGetValue("FAFamily", out var localValue))
				return localValue as string;
			if (Application.Current != null && Application.Current.Resources.TryGetValue("FAFamily", out var appValue))
				return appValue as string;
			return null;
		}
	}
}
