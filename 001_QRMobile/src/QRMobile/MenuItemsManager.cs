/*
 * Holds one shared HomeViewModel whose fixed list of menu tiles is built once in the private
 * constructor behind the static Instance. Global events then update that view model:
 * authentication and account refresh recompute the badge counts on five content tiles and clear
 * the busy flag, the stage-2 init event clears the busy flag, and the init event re-raises the
 * subscription properties. Every tile carries a command that forwards its parameter to
 * OnItemTapped, so one subscriber handles taps from all tiles. HomeItems and FlyoutItems are two
 * views of the same Items list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Input;

using ObvoRio.Infrastructure;
using ObvoRio.ViewModels;


using QRMobile.ViewModels;
using QRModels.ViewModels;
using QRMobile.CustomControls;

namespace QRMobile
{
    public class MenuItemsManager
    {
        public static readonly MenuItemsManager Instance = new MenuItemsManager();

        public event Action<object> OnItemTapped;

        public HomeViewModel VM { get; set; }

        private MenuItemsManager()
        {
            // Whole-number IDs mark section headers and fractional IDs mark their children.
            // Nothing here sorts by ID, so list order is what HomeItems and FlyoutItems return:
            // Quick Search (1.7) comes before Office Memorandums (1.1).
            var items = new List<MenuItem>() {
                Tile(0,false, false, "Home", Icon.Home, Color.LightGray, route: "Home"),

                Tile(1, true, false, "Content"),
                Tile(1.7, false, true, "Quick Search", Icon.Search, Color.IndianRed, route: "Search"),
                Tile(1.1, false, true, "Office Memorandums", IonIcon.Tie, Color.RoyalBlue, route: "OM",faIcon:false),
                Tile(1.2, false, true, "Case Laws", Icon.Hammer , Color.LightGreen, route: "CL"),
                Tile(1.3, false, true, "Reader's Forum", Icon.Forum, Color.Orange, route: "RF"),
                Tile(1.4, false, true, "Rules", Icon.List, Color.Purple, route: "Rules"),
                Tile(1.5, false, true, "Acts", Icon.BookOpen, Color.Firebrick, route: "Acts"),
                Tile(1.6, false, true, "MCQ", Icon.Question, Color.Green, route: "MCQ"),
                Tile(1.8, false, true, "Bookmarks", Icon.Bookmark, Color.MediumPurple, route: "Bookmarks"),
                Tile(1.9, false, true, "Downloads", Icon.Downloads, Color.CornflowerBlue, route: "Downloads"),

                Tile(2, true, false, "Utilities"),
                Tile(2.1, false, true, "Validate", Icon.Qrcode, Color.CornflowerBlue, route: "ValidateHB"),

                Tile(3, true, false, "Account and Preferences"),
                Tile(3.1, false, true, "Settings", IonIcon.Settings, Color.Brown, route: "Settings",faIcon:false),
                Tile(3.2, false, true, "Subscription", Icon.Unlock, Color.DarkGreen, route: "Subscription"),

                Tile(4, true, false, "Information"),
                Tile(4.1, false, false, name: "Terms and Policies", icon: Icon.Info, color: Color.LightGray, route: "Terms"),
                Tile(4.2, false, false, name: "About Us", icon: Icon.Info, color: Color.LightGray, route: "About"),
                Tile(4.3, false, false, name: "Contact Us", icon: Icon.Address, color: Color.LightGray, route: "Contact"),
                Tile(4.4, false, false, name: "FAQ", icon: Icon.Question, color: Color.Blue, route: "FAQ"),
                Tile(4.5, false, false, name: "Report", icon: Icon.Bug, color: Color.Red, route: "Report"),
            };

            // The constructor runs once, through the static Instance, so each handler is attached
            // exactly once.
            GlobalEventManager.Instance.OnAuthenticated += Instance_OnAuthenticated;
            GlobalEventManager.Instance.OnInitCompleted += Instance_OnInitCompleted;
            GlobalEventManager.Instance.OnInitCompletedStage2 += Instance_OnInitCompletedStage2;
            GlobalEventManager.Instance.OnAuthRequired += Instance_OnAuthRequired;
            GlobalEventManager.Instance.OnAccountRefreshed += Instance_OnAccountRefreshed;

            // IsBusy starts true and is cleared only by the stage-2 init event or by RefreshCount.
            VM = new HomeViewModel { Items = items, IsBusy = true };
        }

        /// <summary>
        /// Only BadgeText raises change notifications. Changes to the other properties after
        /// binding are not pushed to the view.
        /// </summary>
        public class MenuItem : BaseViewModelX
        {
            string _badgeText;
            public double ID { get; set; }
            public string Name { get; set; }
            public string FAIcon { get; set; }
            public bool IsHeader { get; set; }
            public bool IncludeInHomePage { get; set; }
            public string IonIcon { get; set; }
            public string Route { get; set; }
            public Color Color { get; set; }
            public string BadgeText
            {
                get => _badgeText; set
                {
                    SetProperty(ref _badgeText, value);
                }
            }
            public ICommand OnTapped { get; set; }

            /// <summary>
            /// The empty setters discard writes, so these flags always follow FAIcon and IonIcon.
            /// Tile sets exactly one of the two, so exactly one flag is true for each tile.
            /// </summary>
            public bool IsFAIcon { get => !string.IsNullOrEmpty(FAIcon); set { } }
            public bool IsIonIcon { get => !string.IsNullOrEmpty(IonIcon); set { } }
        }

        public class HomeViewModel : BaseViewModelX
        {
            public IList<MenuItem> Items { get; set; }

            /// <summary>
            /// A new filtered list is built on every read. Headers and the Information entries pass
            /// false for the home-page flag, so they appear only in FlyoutItems.
            /// </summary>
            public IList<MenuItem> HomeItems => Items.Where(h => h.IncludeInHomePage).ToList();
            public IList<MenuItem> FlyoutItems => Items;

            /// <summary>
            /// This value is computed on each read and raises no notification of its own, which is
            /// why the event handlers raise it by name.
            /// </summary>
            public bool IsTrialOrBasicPlan => SubscriptionManager.Instance.IsTrial() || SubscriptionManager.Instance.IsBasic();

            public string SubscriptionMessage
            {
                get
                {
                    // Trial takes precedence. For any other plan, a missing device or an inactive
                    // one yields the inactive-device text.
                    if (SubscriptionManager.Instance.IsTrial())
                        return "Trial Subscription";
                    if (!(SessionManager.Instance.Device?.IsActive ?? false))
                        return "Basic Subscription (Inactive Device)";
                    return "Basic Subscription";
                }
            }
        }

        #region Events

        private void Instance_OnAuthRequired()
        {
        }

        private void Instance_OnAuthenticated(CalroVex.Models.AppSessionInfoModel obj)
        {
            RefreshCount();
        }

        private void Instance_OnInitCompletedStage2()
        {
            VM.IsBusy = false;
        }

        private void Instance_OnAccountRefreshed()
        {
            RefreshCount();
        }

        private void RefreshCount()
        {
            var sm = SessionManager.Instance.Session as AppSessionInfoViewModel;

            // Each total sums one counter over all subjects. For example, subjects with 2 and 3
            // latest memorandums give "5", while a total of 0 sets the badge to null so no number
            // is shown.
            var newOM = sm.Model.SubjectwiseCount.Sum(s => s.TotalLatestOMCount);
            var newCL = sm.Model.SubjectwiseCount.Sum(s => s.TotalLatestCLCount);
            var newRF = sm.Model.SubjectwiseCount.Sum(s => s.TotalLatestRFCount);
            var newRules = sm.Model.SubjectwiseCount.Sum(s => s.TotalValidRuleCount);
            var newActs = sm.Model.SubjectwiseCount.Sum(s => s.TotalValidActCount);

            // Single needs exactly one tile with each route. These routes come from the tiles
            // built in the constructor, so renaming a route there must be matched here.
            VM.Items.Single(i => i.Route == "OM").BadgeText = newOM > 0 ? newOM.ToString() : null;
            VM.Items.Single(i => i.Route == "CL").BadgeText = newCL > 0 ? newCL.ToString() : null;
            VM.Items.Single(i => i.Route == "RF").BadgeText = newRF > 0 ? newRF.ToString() : null;
            VM.Items.Single(i => i.Route == "Rules").BadgeText = newRules > 0 ? newRules.ToString() : null;
            VM.Items.Single(i => i.Route == "Acts").BadgeText = newActs > 0 ? newActs.ToString() : null;

            VM.OnPropertyChanged("IsTrialOrBasicPlan");
            VM.OnPropertyChanged("SubscriptionMessage");
            // Clearing busy here means a successful authentication or account refresh ends the
            // loading state even if stage 2 has not been reached.
            VM.IsBusy = false;
        }

        /// <summary>
        /// The stage number is not read here. Every init stage just re-raises the two subscription
        /// properties.
        /// </summary>
        private void Instance_OnInitCompleted(int stage)
        {
            VM.OnPropertyChanged("IsTrialOrBasicPlan");
            VM.OnPropertyChanged("SubscriptionMessage");
        }
        #endregion
        /// <summary>
        /// Every tile's command points here. With no subscriber attached, a tap does nothing.
        /// </summary>
        private void OnTapped(object parameter)
        {
            OnItemTapped?.Invoke(parameter);
        }

        /// <summary>
        /// Builds one tile. A header's route becomes "Header_" plus its name, so Tile(1, true,
        /// false, "Content") gets route "Header_Content". When no icon is given, it gets the
        /// TableHeader icon as an FA icon, even if false was passed for the FA-icon flag.
        /// </summary>
        MenuItem Tile(double ID,
            bool isHeader = false, bool homePage = true,
            string name = null, string icon = null, Color color = default,
            string route = null, bool faIcon = true)
        {
            var t = new MenuItem
            {
                ID = ID,
                Name = name,
                Color = color,
                Route = isHeader ? "Header_" + name : route,
                OnTapped = new QRDelegateCommand(OnTapped),
                IsHeader = isHeader,
                IncludeInHomePage = homePage,
            };
            if (string.IsNullOrEmpty(icon))
            {
                faIcon = true;
                icon = QRMobile.CustomControls.Icon.TableHeader;
            }

            if (faIcon)
                t.FAIcon = icon;
            else
                t.IonIcon = icon;
            return t;
        }
    }
}
