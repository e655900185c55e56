/*
 * A Xamarin.Forms Shell that gates navigation on app initialization and login, and handles back
 * presses. It also supplies the session's synchronous mobile-verification callback, which blocks
 * until an OTP page finishes on the main thread. The constructor sets IsBusy to true. The
 * init-completed, authenticated and account-refreshed events each clear it. OnNavigating then
 * reads IsBusy together with the session state to decide whether a route change may proceed.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using ObvoRio.ViewModels;
using QRMobile.Views;
using ObvoRio.Infrastructure;
using Xamarin.Essentials;
using System.Threading;

namespace QRMobile
{
    public partial class AppShell : Xamarin.Forms.Shell
    {
        public static ContentPage CurrentPage { get; set; }

        public AppShell()
        {
            InitializeComponent();
            RegisterRoutes();
            GlobalEventManager.Instance.OnAuthRequired += Instance_OnAuthRequired;
            GlobalEventManager.Instance.OnAccountRefreshed += Instance_OnAccountRefreshed;
            GlobalEventManager.Instance.OnInitCompleted += Instance_OnInitCompleted;
            GlobalEventManager.Instance.OnAuthenticated += Instance_OnAuthenticated;
            // The calling thread blocks on the wait handle until the main-thread OTP flow stores
            // its result and signals. Authenticated test users get their stored number back with
            // no prompt.
            SessionManager.Instance.OnVerifyMobile = (mobile) =>
            {
                if (SessionManager.Instance.IsAuthenticated && SessionManager.Instance.Session.AccountInfo.IsTestUser)
                    return SessionManager.Instance.Session.AccountInfo.Mobile;
                string result = string.Empty;
                var evHandle = new EventWaitHandle(false, EventResetMode.AutoReset);
                MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    result = await VerifyMobileAsync(mobile);
                    evHandle.Set();
                    return result;
                });
                evHandle.WaitOne();
                evHandle.Dispose();
                return result;
            };
            // Starting busy means any navigation after initialization is cancelled with a toast
            // until one of the three event handlers clears the flag.
            IsBusy = true;
            this.BindingContext = QR.Instance;
        }

        private void Instance_OnAccountRefreshed()
        {
            IsBusy = false;
        }

        private void Instance_OnAuthRequired()
        {
        }

        private void Instance_OnAuthenticated(CalroVex.Models.AppSessionInfoModel obj)
        {
            IsBusy = false;
        }

        private void Instance_OnInitCompleted(int stage)
        {
            IsBusy = false;
        }

        protected override async void OnNavigating(ShellNavigatingEventArgs args)
        {
            // Before initialization everything passes, and the pending-theme step below is skipped
            // too.
            if (!QR.Instance.IsInitialized)
            {
                return;
            }
            else if (IsBusy)
            {
                args.Cancel();
                QR.Instance.Alert.ShortToast("title", "Please wait while the app is initializing...");
                return;
            }
            else if(!SessionManager.Instance.IsAuthenticated && !args.Target.Location.ToString().ToLower().Contains("home") 
                && !args.Target.Location.ToString().ToLower().Contains("login") && !args.Target.Location.ToString().ToLower().Contains("terms")
                && !args.Target.Location.ToString().ToLower().Contains("about") && !args.Target.Location.ToString().ToLower().Contains("report")
                && !args.Target.Location.ToString().ToLower().Contains("faq") && !args.Target.Location.ToString().ToLower().Contains("contact")
                && !args.Target.Location.ToString().ToLower().Contains("contact") && !args.Target.Location.ToString().ToLower().Contains("newuserpage")
                && !args.Target.Location.ToString().ToLower().Contains("forgotpassword"))
            {
                // Matching is by substring on the lowercased target location. An unauthenticated
                // move to "//account" is cancelled and a login prompt is shown, while "//home/x"
                // passes because it contains "home".
                args.Cancel();
                QR.Instance.Plugins.PromptLogin.Execute(null);
            }
            // This runs even when the auth check above cancelled navigation. The flag is cleared
            // before the change so the pending theme is applied only once.
            if (QRMobile.Styles.ThemeManager.IsThemeChanged)
            {
                QRMobile.Styles.ThemeManager.IsThemeChanged = false;
                QRMobile.Styles.ThemeManager.ChangeTheme(QRMobile.Styles.ThemeManager.ModifiedTheme, false, false);
            }
        }

        /// <summary>
        /// These routes let GoToAsync reach these pages by name instead of through the Shell
        /// hierarchy.
        /// </summary>
        void RegisterRoutes()
        {
            Routing.RegisterRoute("login", typeof(LoginPage));
            Routing.RegisterRoute("content", typeof(EntityContent));
            Routing.RegisterRoute("list", typeof(EntityListPage));
        }

        protected override bool OnBackButtonPressed()
        {
            // With only the root on the stack, a back press on HomePage returns false so the
            // platform handles it. Any other root page is sent to "//home". Returning true
            // consumes the press, while the actual navigation is posted to the main thread to run
            // later.
            if (Current.Navigation.NavigationStack.Count == 1)
            {
                var topScreen = Current.Navigation.NavigationStack[0];
                if (CurrentPage is HomePage)
                    return false;
                else
                {
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await Shell.Current.GoToAsync("//home");
                    });
                    return true;

                }
            }
            else
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await Current.Navigation.PopAsync();
                });
                return true;
            }
        }

        /// <summary>Asks for the OTP sent to the mobile number; the verified number, or empty if the user closed the page.</summary>
        private async System.Threading.Tasks.Task<string> VerifyMobileAsync(string mobile)
        {
            // TrySetResult lets whichever callback fires first, verification or close, decide the
            // result. A later call is ignored instead of throwing.
            var done = new System.Threading.Tasks.TaskCompletionSource<string>();
            var page = new OTPEntryPage(mobile, 6)
            {
                OnOTPVerified = verified => done.TrySetResult(verified),
                OnClosed = cancelled => done.TrySetResult(string.Empty)
            };
            await Navigation.PushModalAsync(page);
            var result = await done.Task;
            // The page may already have dismissed itself, so the modal is popped only if it is
            // still on the stack.
            if (Navigation.ModalStack.Contains(page))
                await Navigation.PopModalAsync();
            return result;
        }

        private async void btnAccount_Clicked(object sender, EventArgs e)
        {
            if (SessionManager.Instance.IsAuthenticated)
            {
                await Shell.Current.Navigation.PushAsync(new AccountPage(), true);
            }
            else
            {
                QR.Instance.Plugins.PromptLogin.Execute(null);
            }
            // The flyout closes in both branches, after the push completes or after the login
            // prompt is issued.
            Shell.Current.FlyoutIsPresented = false;
        }
    }
}
