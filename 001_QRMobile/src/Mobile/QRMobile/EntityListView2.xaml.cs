/*
 * A Xamarin.Forms content view that implements IEntityListDelegates and exposes an entity type and
 * an entity filter as bindable properties, and holds one search view model shared by every
 * instance of the view.
 */
using ObvoRio.ViewModels;
using OMTypes;
using QRModels;
using QRMobile.Helpers;
using QRMobile.Infrastructure;
using QRMobile.Popup;
using QRMobile.Views;
using ObvoRio.Helpers;
using QRUtilities.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Telerik.XamarinForms.Input;

using System.Dynamic;
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using Plugin.Badge;
using Telerik.XamarinForms.DataControls.ListView;
using Telerik.XamarinForms.DataControls;
using QRMobile.Common;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EntityListView2 :  ContentView,  IEntityListDelegates
    {
        // https://docs.microsoft.com/en-us/xamarin/xamarin-forms/xaml/xaml-markup/bindable_properties
        public static readonly BindableProperty ETypeProperty = BindableProperty.Create("EType", typeof(EntityType?), typeof(EntityListView2), null, BindingMode.TwoWay, null, OnETypeChanged);
        /// <summary>
        /// Registered like ETypeProperty: nullable EntityType, null default, two-way by default,
        /// with OnEFilterChanged called when the bound value changes.
        /// </summary>
        public static readonly BindableProperty EFilterProperty = BindableProperty.Create("EFilter", typeof(EntityType?), typeof(EntityListView2), null, BindingMode.TwoWay, null, OnEFilterChanged);

        public EntityType? EType { get; set; }
        public EntityType? EFilter { get; set; }

        /// <summary>
        /// Static, so it is created once when the type is first used and shared by all instances.
        /// </summary>
        private static AlgoliaSearchVM algolia = new AlgoliaSearchVM();

   

    }
}
