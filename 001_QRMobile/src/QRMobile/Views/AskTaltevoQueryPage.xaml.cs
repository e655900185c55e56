/*
 * Collects a clarification query from a form, checks it, and submits it only after the user agrees
 * to terms shown in a modal page. The XAML inputs bind to a nested model that the constructor sets
 * as the binding context, and the button handler reads that model. The handler works out a period,
 * validates the fields in a fixed order, may ask for a confirmation, and then pushes the terms
 * page. The terms page's agree callback closes the modal, submits the query, logs the feature
 * access and pops this page.
 */
using QRModels;
using ObvoRio.Infrastructure;
using ObvoRio.ViewModels;
using Rg.Plugins.Popup.Services;
using ObvoRio.Forms;
using ObvoRio.Model;
using ObvoRio.UI;
using ObvoRio.View.Views;
using ObvoRio.ViewModels;
using System;
using System.Runtime.CompilerServices;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Primitives;
using QRModels;
using QRMobile.Services;
using System.ComponentModel.DataAnnotations;
using Xamarin.Essentials;
using Xamarin.Forms;
using Plugin.Badge;
using ObvoRio.ViewModels;
using ObvoRio.UI;
using ObvoRio.Types;
using Telerik.XamarinForms.Input;

namespace QRMobile.Views
{
    public partial class AskTaltevoQueryPage : ContentPageBase
    {
        /// <summary>
        /// Holds the form state, with each property set through SetProperty. The three period flags
        /// are separate booleans, and selectedOptions is the number worked out from them when the
        /// button is clicked.
        /// </summary>
        class TeldaLiaQueryModel : QRMobile.ViewModels.BaseViewModelX
        {
            string _query;
            public string Query { get => _query; set => SetProperty(ref _query, value); } 
            string _subject;
            public string Subject { get => _subject; set => SetProperty(ref _subject, value); } 
            string _designation;
            public string Designation { get => _designation; set => SetProperty(ref _designation, value); } 
            string _department;
            public string Department { get => _department; set => SetProperty(ref _department, value); }
            bool _period1;
            public bool Period1 {  get => _period1; set => SetProperty(ref _period1, value); }
            bool _period2;
            public bool Period2 { get => _period2; set => SetProperty(ref _period2, value); }
            bool _period3;
            public bool Period3 { get => _period3; set => SetProperty(ref _period3, value); }
            int? _selectedOptions;
            public int? selectedOptions { get => _selectedOptions; set => SetProperty(ref _selectedOptions, value); }


        }

        private TeldaLiaQueryModel VM { get; set; }
        public AskTaltevoQueryPage()
        {
            InitializeComponent();
            VM = new TeldaLiaQueryModel();
            // The bindings declared in XAML read and write this instance, and the click handler
            // later reads it.
            BindingContext = VM;
        }

        private async void RadButton_Clicked(System.Object sender, System.EventArgs e)
        {
            // A new terms page is built on every click, even when validation then fails.
            AskTaltevoTermsPage terms=new AskTaltevoTermsPage();
            // The flags are checked in the order 1, 2, 3 with no else, so if several are true the
            // highest wins: Period1 and Period3 both set gives 3. If none is true, any value from
            // an earlier click is kept.
            if (VM.Period1)
            {
                VM.selectedOptions = 1;
            }
            if (VM.Period2)
            {
                VM.selectedOptions = 2;
            }
            if (VM.Period3)
            {
                VM.selectedOptions = 3;
            }
            // The checks run in order, and only the first one that fails is reported.
            if(string.IsNullOrEmpty(VM.Query))
            {
                QR.Instance.Alert.Error("Error", "Invalid Query");
            }
            else if (string.IsNullOrEmpty(VM.Designation))
            {
                QR.Instance.Alert.Error("Error", "Invalid Designation");
            }
            else if (string.IsNullOrEmpty(VM.Department))
            {
                QR.Instance.Alert.Error("Error", "Invalid Department");
            }
            else if (string.IsNullOrEmpty(VM.Subject))
            {
                QR.Instance.Alert.Error("Error", "Invalid Subject");
            }          
            else if(VM.selectedOptions==null)
            {
                QR.Instance.Alert.Error("Error", "Please select any one period");
            }
            else if (VM.Query.Length < 50 || VM.Query.Length > 4000)
            {
                QR.Instance.Alert.Error("Error", "Invalid Query length (minimum 50 characters)");
            }
            else
            {
                // Runs only when the user agrees, and closes the terms modal before the busy state
                // and the submission start.
                terms.OnAgree = async () =>
                {
                    await Shell.Current.Navigation.PopModalAsync();
                    IsBusy = true;
                    try
                    {
                        // selectedOptions cannot be null here because that case was rejected
                        // above. It is cast through short to the period enum, so 3 becomes
                        // (Pertainingperiods)3. TermsAccepted is fixed to true because this code
                        // runs only from the agree callback.
                        await Services.TeldaLia.SubmitQuery(new QRTypes.ClarificationQueryInfo()
                        {
                            CustomerCode = ObvoRio.Infrastructure.SessionManager.Instance.AccountInfo.CustomerCode,
                            Designation = VM.Designation,
                            Department = VM.Department,
                            Query = VM.Query,
                            period = (QRTypes.Pertainingperiods?)(short)VM.selectedOptions,
                            Subject = VM.Subject,
                            TermsAccepted = true

                        });
                        QR.Instance.Alert.LongToast("Success", "Your Query was submitted successfully");
                        await QR.Instance.LogFeatureAccess("Ask Taltevo", new Taltevo.CommonTypes.FeatureContext()
                        {
                            Title = "Ask Taltevo - New Query",
                            Entity = "Ask Taltevo"
                        });
                        // Busy is cleared on both the success and the failure path. An exception
                        // from either the submit or the logging call lands in the catch, which
                        // shows its message.
                        IsBusy = false;
                        await Shell.Current.Navigation.PopAsync();
                    }
                    catch (Exception ex)
                    {
                        IsBusy = false;
                        QR.Instance.Alert.Error("Error", ex.Message);
                    }

                };
                // Disagreeing only closes the terms modal and leaves the form filled in.
                terms.OnDisagree = async () => await Shell.Current.Navigation.PopModalAsync();

                // Periods 1 and 2 need an extra confirmation, and choosing Cancel ends the handler
                // without showing the terms. Period 3 goes straight to the terms page.
                if (VM.selectedOptions == 1 || VM.selectedOptions == 2)
                {
                    if (await QR.Instance.Alert.Confirm("Confirmation", "Your query will be transferred to Catagory II or Higher", "OK", "Cancel"))
                    {
                        await Shell.Current.Navigation.PushModalAsync(terms);
                    }
                }
                else
                {
                    await Shell.Current.Navigation.PushModalAsync(terms);
                }
            }
           
        }
    }
}
