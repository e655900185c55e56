/*
 * Hosts a searchable entity list, picking one of two list controls by platform and passing its
 * properties, selection callback and refresh through to whichever is active. Setting the entity
 * type (directly, by the query string or through EType) also rebinds the page to that list's
 * search view model. The page starts busy and clears the flag when the list reports its data
 * loaded or when authentication completes, which also triggers a refresh. The first appearance
 * with an empty result set refreshes once.
 */
using OMControls.CustomViews;
using ObvoRio.Infrastructure;
using ObvoRio.Infrastructure.Sales;
using ObvoRio.ViewModels;
using QRMobile.CustomControls;
using QRMobile.Infrastructure;
using OMTypes;
using System;
using System.Collections.Generic;
using CalroVex.Models;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
    [QueryProperty("Entity", "entity")]
    [QueryProperty("Subject", "subject")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EntityListPage : ContentPageBase
    {
        public static readonly BindableProperty ETypeProperty = BindableProperty.Create("EType", typeof(EntityType?), typeof(EntityListPage), propertyChanged: OnETypeChanged);
		public EntityType? EType
		{
			get { return (EntityType?)GetValue(ETypeProperty); }
			set { SetValue(ETypeProperty, value); }
		}

		private static void OnETypeChanged(BindableObject bindable, object oldValue, object newValue)        
		{
			var page = bindable as EntityListPage;
			// The type is turned into its string form and handed to the Entity setter, so a null
			// type passes null to the list.
			page.Entity = newValue?.ToString();
		}

        public static readonly BindableProperty EFilterProperty = BindableProperty.Create("EFilter", typeof(EntityType?), typeof(EntityListPage), propertyChanged: OnEFilterChanged);
		public EntityType? EFilter
		{
			get { return (EntityType?)GetValue(EFilterProperty); }
			set { SetValue(EFilterProperty, value); }
		}

        EntityType? Filter { get; set; }
        private static void OnEFilterChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var page = bindable as EntityListPage;
			page.Filter = (EntityType?)newValue;
		}
		public bool ShowSearch
		{
			get { return EntityList.ShowSearch; }
			set { EntityList.ShowSearch = value; }
		}

		/// <summary>
		/// Members are resolved at runtime: iOS uses entityListRad and every other platform uses
		/// entityListAndroid, so both controls need the same member names or calls throw at
		/// runtime.
		/// </summary>
		private dynamic EntityList
		{
			get
			{
				if (Device.RuntimePlatform == Device.iOS)
					return entityListRad;
				return entityListAndroid;
			}
		}
        protected IList<IContent> StaticList {
			get => this.EntityList.StaticList;
			set => this.EntityList.StaticList = value;
		}
		public Action<IContent> OnEntitySelected
		{
			get { return EntityList.OnEntitySelected; }
			set { EntityList.OnEntitySelected = value; }
		}

        private object syncObj = new  object();
        public EntityListPage()
        {
            InitializeComponent();

            IsBusy = true;
            (this.EntityList as IEntityListDelegates).OnDataLoaded += EntityList_OnDataLoaded;
			GlobalEventManager.Instance.OnAuthenticated += Instance_OnAuthenticated;
            this.Appearing += OMListPage_Appearing;
        }

        private void EntityList_OnDataLoaded()
        {
            IsBusy = false;
        }

        private void Instance_OnAuthenticated(AppSessionInfoModel obj)
        {
            IsBusy = false;
            Refresh();
        }

        private bool _refreshed = false;

        private void Instance_SubjectsLoaded(IList<SubjectInfoViewModel> subjects)
        {
        }

        private void OMListPage_Appearing(object sender, EventArgs e)
        {
            this.EntityList.ShowSearch = ShowSearch;
            // Refreshes at most once per page instance, and only when a search view model exists
            // with zero items; a null SearchVM makes Count null, which is not equal to 0, so no
            // refresh happens.
            if(EntityList.SearchVM?.Count == 0 && !_refreshed)
            {
                _refreshed = true;
                Refresh();
            }
        }

        public string Entity { set 
            { 
                this.EntityList.Entity = value;
                // Rebinding makes the page's bindings target the view model that belongs to the
                // newly set entity.
                BindingContext = this.EntityList.SearchVM;
            } 
        }
        public string Subject { get => this.EntityList.Subject; set => this.EntityList.Subject = value; }
        public string Title { get => this.EntityList.SearchVM.Title; set => this.EntityList.SearchVM.Title = value; }

        public bool IsConnected 
        { 
            // Counts as connected when no plugins are available. The setter ignores its value and
            // only raises a change notification, so bindings read the getter again.
            get => QR.Instance.Plugins?.IsConnected ?? true; 
            set 
            {
                OnPropertyChanged(nameof(IsConnected));
            }
        }

        public void Refresh()
        {
            this.EntityList.Refresh();
        }

   }
}
