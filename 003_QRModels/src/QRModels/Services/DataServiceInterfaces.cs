/*
 * Declares the backend contracts the view models work with. IDataServices groups one object per
 * backend area, and ISessionService lists the account calls for sign-in, sign-up, session checks,
 * licences, passwords, coupons, OTPs and subscriptions. ISessionManager holds the signed-in state
 * with the operations that start, check, refresh and end it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CalroVex.Models;
using ObvoRio.ViewModels;
using QRTypes;
using Taltevo.CommonTypes;
using Taltevo.CommonTypes.DataTypes;
using static ObvoRio.Infrastructure.LicenseManager;

namespace ObvoRio.Services
{
    /// <summary>The backend's services, as the view models reach them.</summary>
    public interface IDataServices
    {
        ISessionService Session { get; }
        /// <summary>
        /// OMService is a ClientServiceBase whose base URL defaults to the environment's
        /// ProdBaseUrl followed by "om/".
        /// </summary>
        OMService OMS { get; }
        SubscriptionService Subscription { get; }
        QRModels.Services.EBookService Ebooks { get; }
        UtilityService Utils { get; }
        ItemsService Items { get; }
        QRModels.Services.WebService Web { get; }
        QRModels.Services.TeldaLiaService TeldaLia { get; }
        QRModels.Services.ShoppingCartService ShoppingCart { get; }
    }

    /// <summary>The account service: sign-in, sign-up, session, licences, passwords and OTPs.</summary>
    public interface ISessionService
    {
        /// <summary>
        /// The result has the type ClientServiceBase.Session holds; its Session.AuthData and
        /// Account.UserEmail are what go out as X-Auth-Token and X-User-Email.
        /// </summary>
        Task<AppSessionInfoModel> Login(LoginInfoModel loginInfo);
        Task<SignupResult> Create(Registration register);
        Task<SessionData> SessionValidate(AppAuthInfo autoAppAuthInfo);
        Task<LicenceInfo> RegisterLicenceKey2(string productKey, string machineID);
        Task ValidateLicenceKey(License license);
        Task<LicenceInfo> CreateFreeAppLicenceKey();
        Task<IList<LicenceInfo>> GetLicenceInfo();
        Task<IList<LicenceInfo>> GetLicences();
        Task SendResetPasswordRequest(AppForgotPassword resetPwdReqInfo);
        Task ResetPassword(AppResetPassword pwdResetInfo);
        Task ChangePassword(AppUpdatePassword pwdResetInfo);
        Task<CertificateValidity> GenerateCouponCode(AppCertificateValidationRequest request);
        Task<IEnumerable<CouponInfo>> GetCoupons(string userName);
        Task<string> PingRaw();
        Task StoreGCMToken(object tokenObject);
        Task<AppSubscription> GetAppSubscription();
        Task UnregisterDeviceByUUID(string uuid, string licenceKey);
        Task<PingResponse> PingValidate();
        Task VerifyMobileOTP(string username, string otp);
        Task GenerateMobileOTP(string username, string mobilenumber);
        Task<bool> HasAcceptedTerms();
        Task<bool> AcceptFreeLicenceTerms();
    }
}

namespace ObvoRio.Infrastructure
{
    /// <summary>The signed-in session, as the app's pages and view models use it.</summary>
    public interface ISessionManager
    {
        Func<string, string> OnVerifyMobile { get; set; }
        AppSessionInfoViewModel Session { get; }
        AccountInfoViewModel AccountInfo { get; }
        string LicenceKey { get; set; }
        LicenseManager.License Licence { get; set; }
        DeviceInfo Device { get; }
        ObvoRio.Services.IDataServices DataSvc { get; set; }
        bool IsAuthenticated { get; }
        bool IsOfflineMode { get; }
        Task Initialize(bool isOfflineMode = false);
        Task ValidateSession();
        /// <summary>
        /// sendEvent defaults to true here but to false in Refresh, so leaving it out passes
        /// different values in the two calls.
        /// </summary>
        Task<AccountInfoViewModel> UpdateAccount(bool sendEvent = true);
        Task<bool> VerifyMobile(bool skipIfVerified = true);
        bool CheckAuth();
        Task CheckLicence();
        Task<AppSessionInfoModel> Authenticate(LoginInfoModel loginInfo);
        Task RefreshSubscription();
        Task<bool> Refresh(bool sendEvent = false);
        Task Logout();
        /// <summary>
        /// Of the two overloads, the one taking an address is asynchronous and the one without
        /// returns an address at once.
        /// </summary>
        Task<AddressInfo> SetDefaultAddress(AddressInfo address);
        AddressInfo SetDefaultAddress();
        Task SwitchToMellelixLicence(LicenceInfo model, bool register = true);
        Task SwitchToMobileLicence();
    }
}
