/*
 * Offers trial or basic-tier users a one-time prompt to share the app, and shares through the
 * platform share sheet if they accept. A timer checks state on each tick, and the isPresented
 * flag, never reset, limits the prompt to once per instance.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using QRModels.ViewModels;
using ObvoRio.ViewModels;

namespace QRMobile
{
    public class AppShare
    {
        private Timer _timer;

        private bool isPresented;

        public AppShare()
        {
            // The first tick comes after 5 minutes (300000 ms), then every 10 minutes; ticks
            // before initialization do nothing.
            _timer = new Timer(async state =>
            {
                if (!QR.Instance.IsInitialized)
                    return;

                if (isPresented)
                    return;

                if (SubscriptionManager.Instance.IsTrial() || SubscriptionManager.Instance.IsBasic())
                {
                    // This is set before awaiting the dialog so a later tick cannot open a second
                    // prompt while this one is still showing.
                    isPresented = true;
                    if (await QR.Instance.Alert.Confirm("Share", "Enjoying this app? Would you like to share it with your friends?", "Yes", "No, Later"))
                        await ShareApp();
                }
            }, null, 5 * 60* 1000, 10 * 60 * 1000);
        }

        public async Task ShareApp()
        {
            await Share.RequestAsync(new ShareTextRequest
            {
                Uri = "https://play.google.com/store/apps/details?id=com.example.referencelibrary&hl=en_IN",
                Text = "Hi, I found this awesome and a 'must have' app for Central Government Staff. Please check it out!",
                Subject = "Pocket Reference Library"
            });
        }
    }
}
