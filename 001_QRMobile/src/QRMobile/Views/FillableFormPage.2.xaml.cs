using QRMobile.Helpers;
using QRModels.ViewModels;
using System;
using System.Linq;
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
        
        async void AddFormToUi(FillableFormViewModel form)
        {
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                var dataForm = new RadDataForm
                {
                    MetadataProvider = new SPFormFieldsProvider(),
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
                form.Form.OnMetadataChanged += Form_OnMetadataChanged;
                contentView.Content = DataForm;
                IsBusy = false;
            } );
        }

        private void btnDownloadForm_Clicked()
        {
            Form.RefreshCommand.Execute(null);
        }
    }

}
