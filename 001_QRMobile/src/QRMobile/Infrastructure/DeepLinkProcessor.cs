/*
 * Holds one pending deep-link URL and opens the content it points to once the app and in-app
 * purchasing are both initialized. ProcessDeepLink stores the URL and tries at once, while the
 * static constructor hooks the authentication and purchase-initialized events so a link that
 * arrived too early is retried later. A processing flag stops overlapping runs. Each run waits two
 * seconds, takes and clears the stored link, fetches its JSON content and shows the first entry,
 * bracketing this with processing notifications.
 */
using QRMobile.Views;
using ObvoRio.Infrastructure;
using ObvoRio.ViewModels;
using CalroVex.Models;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace QRMobile.Infrastructure
{
    public static class DeepLinkProcessor
    {
        /// <summary>
        /// Only the latest URL is kept, so a second call before processing overwrites a link not
        /// yet handled.
        /// </summary>
        private static String Data { get; set; }
        public static void ProcessDeepLink(string url)
        {
            Data = url;            
            
            try
            {
                // Runs on a pool thread without awaiting, so the caller returns before the link is
                // handled.
                Task.Run(async () => await ProcessPendingLink());
            }
            catch (Exception)
            {                
            }
        }

        /// <summary>
        /// Runs before the class is first used, so the retry handlers are in place by the time any
        /// link is stored.
        /// </summary>
        static DeepLinkProcessor()
        {
            GlobalEventManager.Instance.OnIAPInitialized += Instance_OnIAPInitialized;
            GlobalEventManager.Instance.OnAuthenticated += Instance_OnAuthenticated;
        }

        private async static void Instance_OnAuthenticated(AppSessionInfoModel obj)
        {
            await ProcessPendingLink();    
        }

        private async static void Instance_OnIAPInitialized()
        {
            await ProcessPendingLink();
        }

        /// <summary>
        /// Set only after both initialization guards pass and reset in finally, so a call arriving
        /// mid-run returns and its link waits for the next event.
        /// </summary>
        static bool processing = false;

        private async static Task ProcessPendingLink()
        {
            if (!QR.Instance.IsInitialized)
            {
                return;
            }

            if (!InAppPurchaseManager.Instance.IsInitialized)
            {
                return;
            }

            if (processing)
            {
                return;
            }

            processing = true;

            await Task.Delay(2000);

            try
            {
                if (Data != null && Shell.Current != null)
                {
                    var link = Data;
                    // Cleared before fetching, and again in the catch, so a link that fails is not
                    // retried.
                    Data = null;
                    await GlobalEventManager.Instance.Fire_ProcessingDeepLink(false);

                    var processor = new ContentProcessor(StreamFormat.JSON, null, null);
                    var content = await processor.GetContent(new Uri(link));

                    // An empty result shows nothing.
                    if (content.Count > 0)
                    {
                        await EntityContent.Show(content.First());
                    }
                }
            }
            catch (Exception ex)
            {
                Data = null;
                QR.Instance.Logger.Error(ex, ex.Message);
                
            }
            finally
            {
                processing = false;

                await GlobalEventManager.Instance.Fire_ProcessingDeepLink(true);
            }
        }

    }
}
