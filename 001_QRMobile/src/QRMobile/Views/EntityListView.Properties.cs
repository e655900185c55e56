/*
 * Declares two bindable nullable entity-type properties for the view, each bound two-way by
 * default and routed to a static change handler.
 */
using Telerik.XamarinForms.DataControls.ListView;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using QRModels;
using QRTypes;
using QRMobile.Controls;
using QRMobile.Infrastructure;
using QRMobile.Services;
using Plugin.FirebasePushNotification;
using ObvoRio.ViewModels;

using OMTypes;


namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EntityListView : ContentView, IEntityListDelegates
    {
		/// <summary>
		/// Created once for the type and shared by every EntityListView instance, so its state is
		/// common to all of them.
		/// </summary>
		private static AlgoliaSearchVM algolia = new AlgoliaSearchVM();
		/// <summary>
		/// Defaults to null; when the value changes, OnETypeChanged runs.
		/// </summary>
		public static readonly BindableProperty ETypeProperty =
			BindableProperty.Create("EType", typeof(EntityType?), typeof(EntityListView), null, BindingMode.TwoWay, null,
			 new BindableProperty.BindingPropertyChangedDelegate(OnETypeChanged));

		/// <summary>
		/// Same setup as EType, but changes run OnEFilterChanged.
		/// </summary>
		public static readonly BindableProperty EFilterProperty =
			BindableProperty.Create("EFilter", typeof(EntityType?), typeof(EntityListView), null, BindingMode.TwoWay, null,
			 new BindableProperty.BindingPropertyChangedDelegate(OnEFilterChanged));
	}
}
