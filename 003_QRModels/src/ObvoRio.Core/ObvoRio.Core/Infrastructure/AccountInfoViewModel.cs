/*
 * Holds the signed-in account's profile for binding to views: name, contact details, role flags,
 * address and subscription. The mobile, flag and address setters go through SetProperty so bound
 * views refresh. DefaultAddress also raises a change for Address, which is computed from it. The
 * injected session decides IsTestUser, which replaces the displayed name with a fixed demo label.
 */
using ObvoRio.ViewModels;
using ObvoRio.ViewModels.Pages;
using Taltevo.CommonTypes;
using System;

namespace ObvoRio.Infrastructure
{
    public class AccountInfoViewModel : BaseViewModel
    {
        private AddressInfo _defaultAddr;
        private string _name;
        /// <summary>
        /// Starts with a placeholder so views show text until a real number is assigned.
        /// </summary>
        private string _mobile = "Not provided";
        private bool _mobileVerified;
        private bool _isAgent;
        private bool _isGovt;
        private bool _fbs;
        private ObvoRio.Services.IDataServices svc;

        public AccountInfoViewModel(Services.IDataServices svc, ISessionManager session)
        {
            this.svc = svc;
            Session = session;
        }

        public string Name {
            get
            {
                // Only the value read back changes for the test account; the stored _name is kept
                // as set.
                return IsTestUser ? "Demo User" : _name;
            }
            set
            {
                _name = value;
            } 
        } 

        public string EmailAddress { get; set; }
        public string Address {
            get
            {
                // Joins the address lines with "<br/>" for HTML display; a null DefaultAddress, or
                // a null from ToMultiLine, gives "Not Provided".
                return DefaultAddress?.ToMultiLine("<br/>") ?? "Not Provided";
            }
        }
        public string Mobile { get { return _mobile;  } set { SetProperty(ref _mobile, value); } }
        public bool MobileVerified { get { return _mobileVerified; } set { SetProperty(ref _mobileVerified, value); } }
        public string CustomerCode { get; set; }
        public AppSubscription Subscription { get; set; }
        public bool IsAgent { get { return _isAgent; } set { SetProperty(ref _isAgent, value); } }
        public bool IsGovernment { get { return _isGovt; } set { SetProperty(ref _isGovt, value); } }
        public bool FulfilledByTaltevo { get { return _fbs; } set { SetProperty(ref _fbs, value); } }
        public DispatchMode? PreferredDispatchMode { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string Pin { get; set; }


        public AddressInfo DefaultAddress { get { return _defaultAddr; }
            set { SetProperty(ref _defaultAddr, value);
                // Address has no field or setter of its own, so this extra notification is what
                // makes bound views read it again after the address changes.
                OnPropertyChanged(nameof(Address));
            }
        }
        public ConfigurationInfo Configuration { get; set; }
        private ISessionManager Session { get; set; }
        /// <summary>
        /// Lowercasing the session email makes the match ignore case; a null session, account or
        /// email anywhere in the chain gives false.
        /// </summary>
        public bool IsTestUser { get { return Session?.AccountInfo?.EmailAddress?.ToLower() == "demo.tester@mail.example"; } }
    }
}
