/*
 * A XAML-compiled view whose tap handler shows a subscription terms page modally over the current
 * Shell.
 */
using System;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlanView : ContentView
    {
        public PlanView()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Returns void to fit the event-handler signature, so the tap source does not wait for the
        /// push to finish.
        /// </summary>
        async void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            var modal = new SubscriptionTermsPage();          
            await Shell.Current.Navigation.PushModalAsync(modal);
        }
    }
}
