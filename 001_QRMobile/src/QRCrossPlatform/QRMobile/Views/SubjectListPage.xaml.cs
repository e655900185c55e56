/*
 * Builds a SubjectsView in the page's content area once the subject count is above zero, either in
 * the constructor or on each account refresh event, and forwards subject picks to
 * OnSubjectSelected. The page stays busy until Init runs, and each Init replaces the hosted view.
 */
using ObvoRio.Infrastructure;
using ObvoRio.ViewModels;
using ObvoRio.ViewModels.Views.SubjectVM;
using QRMobile.CustomControls;
using QRMobile.MVVM;
using QRMobile.MVVM.Infrastructure;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubjectListPage : ContentPageBase
    {
        /// <summary>
        /// Read only when a subject is picked, so it can be set after Init runs.
        /// </summary>
        public Action<SubjectInfoViewModel> OnSubjectSelected { get; set; }

        public SubjectListPage()
        {
            InitializeComponent();

            GlobalEventManager.Instance.OnAccountRefreshed += Instance_OnAccountRefreshed;

            IsBusy = true;

            // With no subjects yet, the page stays busy until a later refresh finds some.
            if (QR.Instance.SubjectSearchVM.Count > 0)
            {
                Init();
            }
        }

        private void Instance_OnAccountRefreshed()
        {
            IsBusy = true;

            if (QR.Instance.SubjectSearchVM.Count > 0)
            {
                Init();
            }
        }

        private void Instance_SubjectsLoaded(IList<SubjectInfoViewModel> obj)
        {
            Init();
        }

        void Init()
        {
            var view = new SubjectsView(1, null);
            content.Content = view;
            view.HorizontalOptions = LayoutOptions.FillAndExpand;
            view.VerticalOptions = LayoutOptions.FillAndExpand;

            // One lambda serves both the view and sh, so a pick from either reaches
            // OnSubjectSelected.
            view.OnSubjectSelected = sh.OnSubjectSelected = (SubjectInfoViewModel subject) =>
           {
               OnSubjectSelected?.Invoke(subject);
           };

            // Each list the view loads is handed on to sh.
            view.SubjectsLoaded = (subjects) =>
            {
                sh.Subjects = subjects;
            };

            // Page is not busy now
            IsBusy = false;
        }
    }
}
