/*
 * A Xamarin.Forms page shows a fillable form through a Telerik data form bound to a
 * FillableFormViewModel. The constructor builds the view model, and when the view model reports
 * that it is initialized, the page feeds the view model's metadata into the data form. The
 * download button starts validation. A valid result writes the form data to a temporary PDF, logs
 * the feature access in the background and opens the file with the platform launcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using QREngine;
using QRModels;
using QRModels.ViewModels;
using ObvoRio.Infrastructure;
using ObvoRio.ViewModels;
using Taltevo.CommonTypes;
using Telerik.XamarinForms.DataForm.Metadata;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Input.DataForm;
using Utilities;
using Utilities.SPForm;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Launcher = Xamarin.Essentials.Launcher;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class FillableFormPage : ContentPageBase
    {
        public FillableFormViewModel Form { get; set; }
        public RadDataForm DataForm { get; set; }
        public FillableFormPage(FillableForm form)
        {
            InitializeComponent();
            // The page stays busy until the view model's OnInitialized callback clears IsBusy on
            // the main thread.
            IsBusy = true;
            Form = new FillableFormViewModel(form);
            this.BindingContext = Form;
            Form.OnInitialized = async (FillableFormViewModel vm) =>
            {
                await MainThread.InvokeOnMainThreadAsync(() =>
                {
                    IsBusy = false;
                    DataForm.ItemsSource = Form.InitializeMetadata();
                    // Removing the handler before adding it keeps repeated initialization from
                    // attaching it twice.
                    DataForm.PropertyChanged -= DataForm_Profile_TracingPropertyChanged;
                    DataForm.PropertyChanged += DataForm_Profile_TracingPropertyChanged;
                });
            };
            // After a 300 ms delay, conditional field navigation is set up on the main thread, but
            // only when AspNetFormFields has values.
            Task.Factory.StartNew(async () =>
            {
                await Task.Delay(300);
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                     if(Form.AspNetFormFields.HasValue())
                         await Form.SetupConditionalFieldNavigationAsync();
                     
                });
            });

        }

        private async void Form_OnMetadataChanged(IList<(FormField, IList<string>)> obj)
        {
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                // Clearing Source, reloading and then reassigning the view model makes the data
                // form rebuild its editors from the changed metadata.
                DataForm.Source = null;
                DataForm.Reload();
                DataForm.Source = Form;
            });
        }

        private async void DataForm_FormValidationCompleted(object sender, FormValidationCompletedEventArgs e)
        {
            try
            {
                if (e.IsValid)
                {
                    IsBusy = true;

                    // The current UTC tick count gives each saved PDF its own file name.
                    var path = Plugins.FilePathProvider.GetTempPath($"form-{DateTime.UtcNow.Ticks}.pdf");
                    // WriteProfile runs before SaveFormData produces the bytes written to the
                    // file.
                    Form.WriteProfile();
                    var data = Form.SaveFormData();
                    await File.WriteAllBytesAsync(path, data);
                    // StartNew with an async lambda returns a nested task, so this await does not
                    // wait for LogFeatureAccess to finish before the file opens.
                    await Task.Factory.StartNew(async () =>
                    {
                        await this.Services.Utils.LogFeatureAccess(new AppFeatrureAccessRequest
                        {
                            AccessUtc = DateTime.UtcNow,
                            FeatureName = "Fillable Forms",
                            UserEmail = SessionManager.Instance.AccountInfo.EmailAddress,
                            FeatureContent = JsonConvert.SerializeObject(new ValueWrapper<string>(Form.Form.Title))
                        });
                        
                    });
                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        IsBusy = false;
                        await Launcher.OpenAsync(new OpenFileRequest
                        {
                            File = new ReadOnlyFile(path),
                            Title = ((BaseViewModel)Form).Title
                        });
                    });

                }
                else
                {
                    // An invalid form only shows an alert and writes nothing.
                    QR.Instance.Alert.Error("Error", "Form has errors. Please correct the errors");
                }

            }
            catch (Exception exception)
            {
                // Any failure while saving, logging or launching is shown to the user and logged
                // with its exception.
                QR.Instance.Alert.Error("Error", exception.Message);
                ((BaseViewModel)QR.Instance).Logger.Error(exception, exception.Message);
            }
        }

        private void btnDownloadForm_Clicked(object sender, EventArgs e)
        {
            // The save itself runs in the validation-completed handler once validation reports its
            // result.
            DataForm.ValidateAll();
        }
    }
}
