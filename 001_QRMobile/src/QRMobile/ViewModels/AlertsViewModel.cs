/*
 * Exposes the app-wide notification list to the alerts page and turns a chosen notification into a
 * deep link. The constructor can also open one notification at once, looked up by its ID.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ObvoRio.Infrastructure;
using QRMobile.Infrastructure;

namespace QRMobile.ViewModels
{
    /// <summary>The alerts page: the notifications received; choosing one opens the item it links to.</summary>
    public class AlertsViewModel : BaseViewModelX
    {
        public AlertsViewModel(int selectedNotificationID = -1)
        {
            Title = "Alerts";
            SelectedCommand = new QRDelegateCommand(o => Open(o as NotificationItem));
            // HasItems is computed rather than stored, so a change to the shared collection must
            // raise it by hand for its bindings to refresh.
            Items.CollectionChanged += (s, e) => OnPropertyChanged(nameof(HasItems));
            // A negative ID, such as the default -1, means nothing is preselected. An ID that is
            // not in the list gives null, which Open ignores.
            if (selectedNotificationID >= 0)
                Open(Items.FirstOrDefault(i => i.ID == selectedNotificationID));
        }

        public ObservableCollection<NotificationItem> Items => App.Notifications.Items;

        public bool HasItems => Items.Any();

        public ICommand SelectedCommand { get; }

        void Open(NotificationItem item)
        {
            // A null item, or an item with an empty link, does nothing.
            if (!string.IsNullOrEmpty(item?.Link))
                DeepLinkProcessor.ProcessDeepLink(item.Link);
        }
    }
}
