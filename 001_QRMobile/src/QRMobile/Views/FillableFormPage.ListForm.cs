/*
 * Lays out a dynamic form as a scrolling list of field rows. The constructor creates the Telerik
 * data form and hooks its events. InitializeForm structures that form, turns each FormField in its
 * editor groups into a view model chosen by control type, and shows the results in a ListView
 * whose cells come from LoadDataTemplate. OnAppearing revalidates and enables saving once fields
 * exist, and isInvalid looks up a field's editor key among the form's validation properties.
 */
using QRMobile.Helpers;
using QRMobile.Services;
using QRMobile.ViewModels;
using QRModels.ViewModels;
using System;
using System.Linq;
using Telerik.XamarinForms.DataControls.ListView;
using Telerik.XamarinForms.Input;
using Utilities;
using static Utilities.SPForm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FillableFormPage : ContentPageBase {
        public FillableFormPage() {
            InitializeComponent();
            Title = ContentPageTitle = "Fillable Form";

            QRApp.OnFinishedProgressBarEvent += QRApp_OnFinishedProgressBarEvent;

            // The data form is created and wired here, before InitializeForm or OnAppearing read
            // it.
            this.DataDynamicForm = new TelerikDataForm();
            this.DataDynamicForm.InitializeContent += DataDynamicForm_InitializeContent;
            this.DataDynamicForm.ValidationFailed += DataDynamicForm_ValidationFailed;
            this.DataDynamicForm.EditorValueChanged += DataDynamicForm_EditorValueChanged;

            // On iOS the Shell navigation bar shows no back button for this page and cannot use
            // one.
            if (Device.RuntimePlatform == Device.iOS)
                Shell.SetBackButtonBehavior(this, new BackButtonBehavior {
                    IsEnabled = false,
                    IsVisible = false
                });

            // Logs the milliseconds elapsed since QRApp.loadTimer as a Stat entry.
            QRApp.SendMessage(Constants.DialogTitles.Error, string.Format("FillableFormPage: BindingContextChanged #2 {0} ", (DateTime.Now - QRApp.loadTimer).TotalMilliseconds.ToString()), QRApp.LogType.Stat);
        }

        protected override void OnAppearing() {
            DataDynamicForm.ValidateProperties();
            // Buttons are only switched on when the list holds at least one field; with an empty
            // list they keep whatever state they had. Each such appearance also resets
            // RequiredFieldsAreValid to false.
            if (ListFormData.Count > 0) {
                ButtonSave.IsEnabled = true;
                ButtonSubmit.IsEnabled = true;
                QRApp.CurrentFillableForm.RequiredFieldsAreValid = false;
            }

            // This setting hides Submit even when the block above has enabled it.
            if (Utilities.Data.QRAppSettings.GetSettingBool(Utilities.Data.QRAppSettings.CommonSettings.DisableFillableFormSubmit))
                ButtonSubmit.IsVisible = false;

            base.OnAppearing();
        }

        public void InitializeForm() {
            // StructurizeForm runs first so that DataForm.Groups is populated before it is walked.
            this.DataDynamicForm.StructurizeForm();

            // Clearing first means repeated calls replace the list view rather than stacking
            // another one below it.
            Stack.Children.Clear();

            // A fresh collection on every call; a ListView built earlier stays bound to the old
            // one.
            ListFormData = new SmartObservableCollection<FormFieldViewModel>();
            // With no DataForm, the loop is skipped and an empty list is still added below.
            if (this.DataDynamicForm.DataForm != null)
                foreach (var item in this.DataDynamicForm.DataForm.Groups) {
                    if (item is EditorGroup editorGroup) {
                        foreach (var editor in editorGroup.Editors) {
                            // Editors whose model is not a FormField are skipped.
                            if (editor.Model is FormField ff) {
                                FormFieldViewModel ffvm = null;

                                switch (ff.FieldType) {
                                    case (int)Utilities.SPForm.Constants.ControlType.Text:
                                    case (int)Utilities.SPForm.Constants.ControlType.Barcode:
                                        ffvm = new TextFormFieldViewModel(ff, ff.Section);
                                        break;
                                    case (int)Utilities.SPForm.Constants.ControlType.Numeric:
                                        ffvm = new NumericFormFieldViewModel(ff, ff.Section);
                                        break;
                                    case (int)Utilities.SPForm.Constants.ControlType.DateTime:
                                        ffvm = new DateFormFieldViewModel(ff, ff.Section);
                                        break;
                                    case (int)Utilities.SPForm.Constants.ControlType.Checkbox:
                                        // A checkbox with several choices becomes a multi-choice
                                        // field; with zero or one choice it is treated as a single
                                        // yes/no value. For example, 3 choices give MultiChoice
                                        // and 1 gives Boolean.
                                        if (ff.FieldChoices.Count > 1) {
                                            ffvm = new MultiChoiceFormFieldViewModel(ff, ff.Section);
                                        }
                                        else {
                                            ffvm = new BooleanFormFieldViewModel(ff, ff.Section);
                                        }

                                        break;
                                    // Radio buttons use the constructor without a section
                                    // argument.
                                    case (int)Utilities.SPForm.Constants.ControlType.Radiobutton:
                                        ffvm = new SingleChoiceFormFieldViewModel(ff);
                                        break;
                                    case (int)Utilities.SPForm.Constants.ControlType.Dropdown:
                                    case (int)Utilities.SPForm.Constants.ControlType.ListboxSingle:
                                        // ListboxSingle is passed the Dropdown control type, so
                                        // both kinds are shown the same way.
                                        ffvm = new SingleChoiceFormFieldViewModel(ff, ff.Section, (int)Utilities.SPForm.Constants.ControlType.Dropdown);
                                        break;
                                    // ListboxMulti, Title, LineBreak and any unknown type produce
                                    // no view model and are left out of the list.
                                    case (int)Utilities.SPForm.Constants.ControlType.ListboxMulti:
                                        break;
                                    case (int)Utilities.SPForm.Constants.ControlType.Title:
                                        break;
                                    case (int)Utilities.SPForm.Constants.ControlType.LineBreak:
                                        break;
                                    default:
                                        break;
                                }

                                if (ffvm != null)
                                    ListFormData.Add(ffvm);
                            }
                        }
                    }
                }

            // Selection is turned off, so rows act only as containers for their inputs.
            Stack.Children.Add(
                new ListView() {
                    SeparatorVisibility = SeparatorVisibility.None,
                    BackgroundColor = Color.FromHex(QRApp.GetResourceString("BackgroundColor")),
                    ItemTemplate = LoadDataTemplate(),
                    SelectionMode = ListViewSelectionMode.None,
                    ItemsSource = this.ListFormData
                }
            );

            // Validation runs again once the list reflects the structured form.
            this.DataDynamicForm.ValidateProperties();
        }

        private DataTemplate LoadDataTemplate() {
            object notConverter;
            // Page resources are searched first, then application resources. If neither has "Not",
            // the `as` cast yields null and the Optional label binds without a converter.
            if (!Resources.TryGetValue("Not", out notConverter))
                Application.Current.Resources.TryGetValue("Not", out notConverter);

            // The factory runs once per created cell, so every row gets its own controls.
            return new DataTemplate(() => {
                Grid gridMain = new Grid { Padding = 2 };
                gridMain.RowDefinitions.Add(new RowDefinition());
                gridMain.RowDefinitions.Add(new RowDefinition());

                StackLayout stackLabel = new StackLayout { Orientation = StackOrientation.Horizontal };
                stackLabel.SetValue(Grid.RowProperty, 0);

                Label l1 = new Label();
                l1.SetBinding(Label.TextProperty, new Binding("Model.Title"));
                stackLabel.Children.Add(l1);
                Label l2 = new Label {
                    Text = "* (Required)",
                    TextColor = Color.Red,
                    LineBreakMode = LineBreakMode.WordWrap,
                    FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                };
                // The red marker is visible when the model is required. The gray "(Optional)"
                // label below uses the inverted binding, so normally exactly one of the two shows.
                l2.SetBinding(IsVisibleProperty, new Binding("Model.IsRequired"));
                stackLabel.Children.Add(l2);
                Label l3 = new Label {
                    Text = "(Optional)",
                    TextColor = Color.Gray,
                    FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                };
                l3.SetBinding(IsVisibleProperty, new Binding("Model.IsRequired", converter: notConverter as IValueConverter));
                stackLabel.Children.Add(l3);
                gridMain.Children.Add(stackLabel);

                StackLayout stackNumeric = new StackLayout { };
                stackNumeric.SetValue(Grid.RowProperty, 1);

                // Every row carries a numeric input bound to NumValue, Minimum and Maximum on the
                // row's view model.
                RadNumericInput rni = new RadNumericInput();
                rni.SetBinding(RadNumericInput.ValueProperty, new Binding("NumValue"));
                rni.SetBinding(RadNumericInput.MinimumProperty, new Binding("Minimum"));
                rni.SetBinding(RadNumericInput.MaximumProperty, new Binding("Maximum"));
                stackNumeric.Children.Add(rni);

                gridMain.Children.Add(stackNumeric);

                return new ListViewTemplateCell { View = gridMain };

            });
        }

        /// <summary>
        /// Returns true when any validation property equals "editors[fieldName]", ignoring case.
        /// For example, "Qty" matches "Editors[QTY]". A null or empty property list gives false.
        /// Any exception, such as one from a null fieldName, is logged and also yields false.
        /// </summary>
        bool isInvalid(string fieldName) {
            bool isInvalid = false;
            try {
                if (DataDynamicForm.ValidationProperties != null && DataDynamicForm.ValidationProperties.Count() > 0) {
                    isInvalid =
                        this.DataDynamicForm.ValidationProperties.Where(w => w.ToLower() == $"editors[{fieldName.ToLower()}]").Count() > 0;
                }
            }
            catch (Exception ex) {
                QRApp.ProcessException($"isInvalid: {fieldName}", ex);
            }

            return isInvalid;
        }
    }
}
