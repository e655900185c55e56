/*
 * Lets XAML bindings show connectivity state, raising an IsConnected change whenever the global
 * connectivity event fires between paired Initialize and Uninitialize calls.
 */
using ObvoRio.Infrastructure;
using ObvoRio.ViewModels;

using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmptyView : ContentView
    {
        private Action<bool> connectivityChangedHandler;

        public bool IsConnected
        {
            // Treats missing plugins as connected.
            get { return QR.Instance.Plugins?.IsConnected ?? true; }
        }

        public EmptyView()
        {
            InitializeComponent();
        }

        public void Initialize()
        {
            connectivityChangedHandler = (b) =>
            {
                // Ignores the event's value; bindings re-read the getter.
                OnPropertyChanged("IsConnected");
            };
            GlobalEventManager.Instance.OnConnectivityChanged += connectivityChangedHandler;
        }

        public void Uninitialize()
        {
            if (connectivityChangedHandler != null)
            {
                GlobalEventManager.Instance.OnConnectivityChanged -= connectivityChangedHandler;
                // Clearing it makes a repeated Uninitialize a no-op.
                connectivityChangedHandler = null;
            }
        }
    }
}
