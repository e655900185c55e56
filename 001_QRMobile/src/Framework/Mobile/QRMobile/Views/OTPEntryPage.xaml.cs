/*
 * Collects a six-character one-time code sent to a mobile number and reports whether it was
 * verified. GenerateOTP asks the session service to send a code, clears the input and starts
 * OTPVM's countdown. Typed text is mirrored into six labels, and once it reaches six characters
 * Verify checks it with the service and calls OnOTPVerified with the number. OTPVM is the binding
 * context shared by these steps, holding the typed code, the busy flags and the countdown text.
 * Callers learn of closing through OnClosed: true from Cancel, false whenever the page disappears.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ObvoRio.Infrastructure;
using ObvoRio.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OTPEntryPage : ContentPage
    {
        /// <summary>
        /// Holds the state bound to the page; its timer callback runs on a thread-pool thread and
        /// sets Time from there.
        /// </summary>
        public class OTPVM : BaseViewModel
        {
            System.Threading.Timer timer;
            private string _time;
            private bool _inprogress;
            private DateTime countDownTime;

            private bool _otpVerified;

            public bool OTPVerified
            {
                get { return _otpVerified; }
                set { SetProperty(ref _otpVerified, value); }
            }

            public string OTP { get; set; }
            private const int COUNT_DOWN_SECONDS = 60;
            public string Time
            {
                get => _time;
                set => SetProperty(ref _time, value);
            }

            public bool InProgress
            {
                get => _inprogress;
                set => SetProperty(ref _inprogress, value);
            }

            public OTPVM() { }

            /// <summary>
            /// Restarts the countdown from 60 seconds, disposing any earlier timer so only one
            /// callback sequence updates Time.
            /// </summary>
            public void StartTimer()
            {
                OTPVerified = false;
                IsBusy = true;
                if (timer != null)
                {
                    timer.Dispose();
                }

                int counter = 0;
                countDownTime = DateTime.UtcNow.AddSeconds(COUNT_DOWN_SECONDS);
                // The first tick fires at once with counter 1, so the sixtieth tick, about 59
                // seconds later, calls Stop instead of updating Time.
                timer = new System.Threading.Timer((state) =>
                {
                    counter++;
                    if (counter == COUNT_DOWN_SECONDS)
                    {
                        Stop();
                        return;
                    }
                    // The ss format shows only the seconds part of the remaining span: 45.3
                    // seconds left shows as "45 seconds remaining".
                    Time = $"{countDownTime - DateTime.UtcNow:ss} seconds remaining";

                }, null, TimeSpan.Zero, TimeSpan.FromSeconds(1));
            }

            /// <summary>
            /// Ends the countdown and clears Time, busy and verified state; also called after each
            /// verify attempt and after a failed send.
            /// </summary>
            public void Stop()
            {
                IsBusy = false;
                timer?.Dispose();
                timer = null;
                OTPVerified = false;
                Time = string.Empty;
            }
        }

        public Action<string> OnOTPVerified { set; get; }

        public Action<bool> OnClosed { set; get; }

        List<Label> otpEntries = new List<Label>();

        public OTPEntryPage(string mobileNumber, int numEntries)
        {
            InitializeComponent();
            BindingContext = new OTPVM();
            // Order matters: TextChanged fills these labels by index, character i into the label
            // at position i.
            otpEntries = new List<Label> { label1, label2, label3, label4, label5, label6 };
            this.mobileNumber.Text = mobileNumber ?? string.Empty;
        }


        private async void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            await GenerateOTP();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            OnClosed?.Invoke(false);
        }

        async Task GenerateOTP()
        {
            OTPVM vm = BindingContext as OTPVM;
            try
            {
                IsBusy = true;
                // The send runs off the UI thread; the editor reset and timer start happen only if
                // it succeeds, otherwise the catch stops the countdown and shows the error.
                await Task.Run(async () =>
               {
                   await QR.Instance.Plugins.Services.Session.GenerateMobileOTP(SessionManager.Instance.AccountInfo.EmailAddress, mobileNumber.Text);
               });
                ResetEditor();
                vm.StartTimer();
            }
            catch (Exception ex)
            {
                vm.Stop();
                QR.Instance.Alert.Error("Error", ex.Message);
            }
            finally
            {
                IsBusy = false;
            }
        }


        async void Step_TextChanged(object sender, TextChangedEventArgs e)
        {
            await TextChanged(e.NewTextValue);
        }

        async Task TextChanged(string newText)
        {
            var vm = (BindingContext as OTPVM);
            vm.OTP = newText;

            // Clearing all labels first means deleting characters leaves no stale digits behind.
            otpEntries.ForEach(o => o.Text = string.Empty);
            for (int i = 0; i < vm.OTP.Length; i++)
            {
                otpEntries[i].Text = $"{vm.OTP[i]}";
            }

            // Verification fires only at exactly six characters, and the countdown stops
            // afterwards whether or not it succeeded.
            if (vm.OTP.Length == 6)
            {
                await Verify();
                vm.Stop();
            }
        }

        void ResetEditor()
        {
            foreach (var otpEntry in otpEntries)
            {
                otpEntry.Text = string.Empty;
            }
            otpEditor.Focus();
            otpEditor.Text = string.Empty;
        }

        async Task Verify()
        {
            OTPVM vm = BindingContext as OTPVM;
            vm.IsBusy = true;
            IsBusy = true;
            await Task.Run(async () =>
           {
               // Failures are caught and alerted inside the background task, so Verify itself
               // returns normally and both busy flags are reset.
               try
               {
                   await QR.Instance.Plugins.Services.Session.VerifyMobileOTP(SessionManager.Instance.AccountInfo.EmailAddress, vm.OTP);
                   vm.OTPVerified = true;
                   // The callback is marshalled back to the main thread because it reads a
                   // control's text and may update the UI.
                   await MainThread.InvokeOnMainThreadAsync(() => OnOTPVerified?.Invoke(mobileNumber.Text));
               }
               catch (Exception ex)
               {
                   QR.Instance.Alert.Error("Error", ex.Message);
               }
           });
            IsBusy = false;
            vm.IsBusy = false;
        }

        async void BtnVerify_OnClicked(object sender, EventArgs e)
        {
            // No code is requested while the number label is empty.
            if (string.IsNullOrEmpty(mobileNumber.Text)) return;
            await GenerateOTP();
        }

        void BtnCancel_OnClicked(object sender, EventArgs e)
        {
            OnClosed?.Invoke(true);
        }
    }
}
