/*
 * Builds a Telerik RadDataForm for the page's fillable form, lets explicit validation of it drive
 * a PDF export, and rebuilds the form when its metadata changes. Visible fields become entity
 * properties with a header, placeholder, group and a FieldValidator, and every field gets an
 * editor chosen from its type and valid values. The form must be built by AddFormToUi before the
 * download button can validate; until DataForm is set, the button runs the refresh command
 * instead. A valid result writes the saved form bytes to a temporary PDF, logs feature access and
 * opens the file.
 */
using QRMobile.Helpers;
using QRModels.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ObvoRio.Infrastructure;
using ObvoRio.ViewModels;
using Taltevo.CommonTypes;
using Telerik.XamarinForms.Common.DataAnnotations;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Input.DataForm;
using static Utilities.SPForm;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FillableFormPage : ContentPageBase
    {
        public QRModels.ViewModels.FillableFormViewModel Form { get; set; }
        public Telerik.XamarinForms.Input.RadDataForm DataForm { get; set; }
        
        /// <summary>
        /// Runs all work on the main thread because it creates and attaches UI elements. Being
        /// async void, the caller cannot await it or observe its exceptions. IsBusy is cleared only
        /// once the form is in place.
        /// </summary>
        async void AddFormToUi(FillableFormViewModel form)
        {
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                var fieldsProvider = new SPFormFieldsProvider();
                // Hidden fields get no entity property, so the data form shows no row for them.
                foreach (var field in Form.Fields.Where(f => f.Model.IsVisible))
                    fieldsProvider.EntityProperties.Add(new FormFieldEntityProperty(field, new EntityPropertyMetadata
                    {
                        Header = field.Model.Title,
                        PlaceholderText = field.Model.PlaceholderText,
                        GroupName = field.Model.Group,
                        Validator = new FieldValidator(field.Model)
                    }));
                // Explicit mode means fields are checked only when ValidateAll is called, which
                // then raises FormValidationCompleted.
                var dataForm = new RadDataForm
                {
                    MetadataProvider = fieldsProvider,
                    PropertyDataSourceProvider = new SPFormDataSourceProvider(Form),
                    Source = Form,
                    ValidationMode = ValidationMode.Explicit,
                };
                dataForm.BackgroundColor = FindDynamicResource<Color>("ControlBackgroundColor");

                dataForm.GroupHeaderStyle = new DataFormGroupHeaderStyle
                {
                    Background = FindDynamicResource<Color>("FlyoutHeaderItemBackgroundColor"),
                    Foreground = FindDynamicResource<Color>("HeadingTextColor"),
                    Padding = 5,
                    TextAlignment = TextAlignment.Center,
                    Height = 30
                };
                dataForm.EditorStyle = new DataFormEditorStyle
                {
                    Background = new Telerik.XamarinForms.Common.Background { Fill = Color.Transparent },
                    HeaderForeground = FindDynamicResource<Color>("HeadingTextColor"),
                    PositiveFeedbackBackground = new Telerik.XamarinForms.Common.Background { Fill = Color.Transparent },
                    NegativeFeedbackBackground = new Telerik.XamarinForms.Common.Background { Fill = Color.Transparent },
                    NegativeFeedbackForeground = Color.IndianRed
                };

                DataForm = dataForm;

                // This loop covers all fields, including hidden ones. The first matching branch
                // wins, so a Note field gets a text area even if it has valid values. For example,
                // a field with four valid values gets a Select editor and one with three gets a
                // RadioGroup. A field matching no branch keeps the default editor.
                foreach (var field in Form.Fields)
                {
                    if (field.Model.FieldType == FieldType.Note)
                    {
                        DataForm.RegisterEditor(field.Model.Name, EditorType.TextArea);
                    }
                    else if (field.Model.ValidValues.Any())
                    {
                        DataForm.RegisterEditor(field.Model.Name, field.Model.ValidValues.Count > 3 ? EditorType.Select : EditorType.RadioGroup);
                    }
                    else if (field.Model.FieldType == FieldType.Boolean)
                    {
                        DataForm.RegisterEditor(field.Model.Name, EditorType.Toggle);
                    }
                    else if (field.Model.IsNumber)
                    {
                        DataForm.RegisterEditor(field.Model.Name, field.Model.IsInteger ?
                            EditorType.Integer : EditorType.Float);
                    }
                    else if (field.Model.CLRType == typeof(DateTime?))
                    {
                        DataForm.RegisterEditor(field.Model.Name, EditorType.Date);
                    }
                }

                DataForm.FormValidationCompleted += DataForm_FormValidationCompleted;
                // This subscribes on the passed form's inner Form, while the fields above are read
                // from the Form property.
                form.Form.OnMetadataChanged += Form_OnMetadataChanged;
                contentView.Content = DataForm;
                IsBusy = false;
            } );
        }

        /// <summary>
        /// Setting Source to null, reloading and then restoring it makes the data form rebuild its
        /// editors from the changed metadata. The list of changed fields passed in is not read.
        /// </summary>
        private async void Form_OnMetadataChanged(IList<(FormField, IList<string>)> obj)
        {
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                DataForm.Source = null;
                DataForm.Reload();
                DataForm.Source = Form;
            });
        }

        /// <summary>
        /// The try/catch turns any failure into an alert and a log entry, since an async void
        /// handler has no caller to receive exceptions.
        /// </summary>
        private async void DataForm_FormValidationCompleted(object sender, FormValidationCompletedEventArgs e)
        {
            try
            {
                if (e.IsValid)
                {
                    IsBusy = true;

                    // UtcNow ticks make each export's file name differ from earlier ones.
                    var path = Plugins.FilePathProvider.GetTempPath($"form-{DateTime.UtcNow.Ticks}.pdf");
                    Form.WriteProfile();
                    var data = Form.SaveFormData();
                    await File.WriteAllBytesAsync(path, data);
                    // StartNew with an async lambda yields a nested task, and awaiting the outer
                    // one waits only until the lambda first yields. The feature-access log
                    // therefore finishes in the background, and the file opens without waiting for
                    // it.
                    await Task.Factory.StartNew(async () =>
                    {
                        await this.Services.Utils.LogFeatureAccess(new AppFeatrureAccessRequest
                        {
                            AccessUtc = DateTime.UtcNow,
                            FeatureName = "Fillable Forms",
                            UserEmail = SessionManager.Instance.AccountInfo.EmailAddress,
                            FeatureContent = JsonConvert.SerializeObject(new FeatureContext { Title = Form.Form.Title })
                        });
                        
                    });
                    // IsBusy and the launcher are touched on the main thread. The file opens
                    // titled with the view model's Title.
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
                    // IsBusy was never set on this branch, so an alert is the only effect.
                    QR.Instance.Alert.Error("Error", "Form has errors. Please correct the errors");
                }

            }
            catch (Exception exception)
            {
                QR.Instance.Alert.Error("Error", exception.Message);
                ((BaseViewModel)QR.Instance).Logger.Error(exception, exception.Message);
            }
        }

        /// <summary>
        /// With no data form built yet, the refresh command runs with a null parameter. Otherwise
        /// ValidateAll starts the validation whose completion handler exports the PDF.
        /// </summary>
        private void btnDownloadForm_Clicked(object sender, EventArgs e)
        {
            if (DataForm == null)
                Form.RefreshCommand.Execute(null);
            else
                DataForm.ValidateAll();
        }

        /// <summary>Checks a value as the form field itself does (required, pattern, rule).</summary>
        sealed class FieldValidator : IPropertyValidator
        {
            readonly FormField field;
            public FieldValidator(FormField field) { this.field = field; }
            public string NegativeFeedback { get; private set; }
            public string PositiveFeedback => null;
            /// <summary>
            /// Required values that are null, empty or whitespace after ToString fail before
            /// field.Validate is called. Otherwise field.Validate signals an invalid value by
            /// throwing. Its message becomes the feedback, and an empty message is replaced by
            /// generic text. Every call overwrites NegativeFeedback, so it always reflects the
            /// latest value checked.
            /// </summary>
            public bool Validate(object value)
            {
                if (field.IsRequired && string.IsNullOrWhiteSpace(value?.ToString())) { NegativeFeedback = "This field is required."; return false; }
                try { field.Validate(value); NegativeFeedback = null; return true; }
                catch (Exception e) { NegativeFeedback = string.IsNullOrEmpty(e.Message) ? "The value is not valid." : e.Message; return false; }
            }
        }
    }

}
