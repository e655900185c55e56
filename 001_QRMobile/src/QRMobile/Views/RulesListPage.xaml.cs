/*
 * Shows the subject list for one rule type and opens a rules page for the subject the user picks.
 * The constructor sets the page busy and starts a one-shot timer that clears the busy flag after
 * 15 seconds. It builds the view at once if in-app purchase is enabled and initialized, or if
 * subjects are already loaded. Otherwise it waits for the global IAP-initialized or
 * subjects-loaded event, and either event calls Init. Init builds the view only once and wires one
 * selection handler to both sh and sv. That handler shows busy, pushes the rules page and then
 * clears busy.
 */
using OMTypes;
using QRModels.Views;
using QRMobile.CustomControls;
using QRMobile.Infrastructure;
using QuickResume.Utilities;
using QuickResume.Utilities.Enums;
using ObvoRio.Infrastructure;
using ObvoRio.ViewModels;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Telerik.XamarinForms.Input;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RulesListPage : ContentPageBase
    {
        /// <summary>
        /// With no arguments, the page shows Audit rules.
        /// </summary>
        public RulesListPage() : this(RuleType.Audit)
        {

        }
        private SubjectInfoViewModel subjectVM { get; set; }
        private Timer _timer;
        private RuleType ruleType = RuleType.Audit;
        public RulesListPage([Parameter("ruleType")]RuleType ruleType, SubjectInfoViewModel subject = null)
        {
            // Both events are subscribed before the checks below, so a later event can still build
            // the view. Init's guard on sv makes repeated calls only clear the busy flag.
            GlobalEventManager.Instance.OnIAPInitialized += Instance_OnIAPInitialized;
            GlobalEventManager.Instance.SubjectsLoaded += Instance_SubjectsLoaded;

            this.ruleType = ruleType;
            this.subjectVM = subject;
            {
                InitializeComponent();
                IsBusy = true;

                // The due time is 15000 ms and the period is 0, so the callback runs once. It
                // clears IsBusy on the main thread even if neither the checks nor the events ever
                // build the view.
                _timer = new Timer(async (o) =>
                {
                    await MainThread.InvokeOnMainThreadAsync(() =>
                    {
                        IsBusy = false;
                    });
                }, null, 15000, 0);
                // The return stops the subjects check below from calling Init a second time when
                // both conditions hold.
                if (QR.Instance.Plugins.GetEnvConfig().EnableIAP && InAppPurchaseManager.Instance.IsInitialized)
                {
                    Init();
                    return;
                }
                // If SubjectSearchVM is null, the comparison is false, so the page waits for an
                // event.
                if (QR.Instance.SubjectSearchVM?.Count > 0)
                {
                    Init();
                }
            }
        }

        private void Instance_OnIAPInitialized()
        {
            Init();
        }

        private void Instance_SubjectsLoaded(IList<SubjectInfoViewModel> obj)
        {
            Init();
        }
        private async Task InvokeRulesPage(SubjectInfoViewModel subject)
        {
            // The push is awaited inside the main-thread call, so the caller's finally clears busy
            // only after the push completes.
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                var rulesPage = new RulesEntityGroupPage(subject, ruleType);
                await Shell.Current.Navigation.PushAsync(rulesPage, true);
            });
        }
        private SubjectsView sv { get; set; }
        private void Init()
        {
            // Once the view exists, later calls from either event only clear the busy flag.
            if (sv != null)
            {
                IsBusy = false;
                return;
            }
            sv = new SubjectsView((short)1, ruleType);
            content.Content = sv;
            sv.HorizontalOptions = LayoutOptions.FillAndExpand;
            sv.VerticalOptions = LayoutOptions.FillAndExpand;

            // sh and sv share this one handler, so either source behaves the same when a subject
            // is picked.
            Action<SubjectInfoViewModel> subjSelected = new Action<SubjectInfoViewModel>(async (subject) =>
            {
                await MainThread.InvokeOnMainThreadAsync(() => IsBusy = true);
                try
                {
                    await InvokeRulesPage(subject);
                }
                finally
                {
                    // Because this runs in finally, busy is cleared even if navigation throws.
                    await MainThread.InvokeOnMainThreadAsync(() => IsBusy = false);
                }
            });
            {
                sh.OnSubjectSelected = subjSelected;
                sv.OnSubjectSelected = subjSelected;
                // Each time sv reports its loaded subjects, they are copied to sh.
                sv.SubjectsLoaded = (subjects) =>
                {
                    sh.Subjects = subjects;
                };
                IsBusy = false;
            }
        }
    }
}
