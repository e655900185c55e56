/*
 * Lets the user report a problem by opening the device's email composer with a prefilled HTML
 * message, with the files from the logger's directory attached. Any failure is logged and then
 * shown to the user as an alert.
 */
using ObvoRio.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportIssuePage : ContentPage
    {
        public ReportIssuePage()
        {
            InitializeComponent();
            message.Text = "Kindly send us an email about your issue/observation. We will respond to you within 2 working days";
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                var message = new EmailMessage
                {
                    Subject = "Brivetro Publishers App Issue",
                    Body = "Dear Team, <br/> Following are my issues/Observations <br/>",
                    BodyFormat = EmailBodyFormat.Html,
                    To = new List<string> { "support@swamypublishers.example" }
                };

                var fileName = QR.Instance.Logger.LogFileName;

                // The folder is taken from the current log file's path, so every file in that
                // folder is attached, not only the current log.
                var logfiles = Directory.GetFiles(Path.GetDirectoryName(fileName));

                foreach(var logfile in logfiles)
                {
                    message.Attachments.Add(new EmailAttachment(logfile));
                }

                var fatalFile = Path.Combine(Path.GetDirectoryName(fileName), "Fatal.log");

                if (File.Exists(fatalFile))
                {
                    message.Attachments.Add(new EmailAttachment(fatalFile));
                }

                // This opens the platform's composer; the user still decides whether to send the
                // message.
                await Email.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException fbsEx)
            {
                // Catching this before the general handler gives a separate "Not Supported" alert
                // when no email client is available.
                QR.Instance.Logger.Error(fbsEx, fbsEx.Message);

                await DisplayAlert("Not Supported", "Could not access email client on this device.", "OK");
            }
            catch (Exception ex)
            {
                // Any other failure, such as an I/O error while listing the log folder, ends up
                // here.
                QR.Instance.Logger.Error(ex, ex.Message);

                await DisplayAlert("Error", "Could not access email client on this device. Please try again", "OK");
            }
        }
    }
}
