/*
 * Client for the server's account endpoints: sign-in, sign-up, session checks, licence keys,
 * passwords, coupons, terms and one-time codes. Every method is one request through the inherited
 * GetAsync, GetAsync2 or PostAsync, with the action name resolved against the address set up in
 * the constructor. Nothing is cached here, so each call goes to the server. The licence methods
 * read the application ID from QR.Instance.Plugins' environment configuration at call time, so
 * that configuration must be loaded before they run.
 */
using System;
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Threading.Tasks;

using Newtonsoft.Json;
using QRTypes;
using Taltevo.CommonTypes;
using Taltevo.CommonTypes.DataTypes;
using QRModels.ViewModels;
using QRModels.Infrastructure;
using ObvoRio.ViewModels;
using static ObvoRio.Infrastructure.LicenseManager;
using CalroVex.Models;
using Taltevo.BaseClasses.Models;
using Hydra.Library.Extensions;
using QRModels.Models;
using System.Collections;

namespace ObvoRio.Services
{
    public class AppSessionService : ClientServiceBase, ISessionService
    {
        /// <summary>
        /// Unlike the items client, this one defaults to env.ProdBaseUrl and appends "account/"
        /// with no separator.
        /// </summary>
        public AppSessionService(IDevice device, ILoggingService logger, IDispatcher dispatcher, IQREnvironment env, string url = null)
            : base(device, logger, dispatcher, (url ?? env.ProdBaseUrl) + "account/")
        {

        }

        public async Task<AppSessionInfoModel> Login(LoginInfoModel loginInfo)
        {
            // Sign-in posts to the "Validate" action, so the method name and the action name
            // differ.
            var data = await PostAsync<LoginInfoModel, AppSessionInfoModel>("Validate", loginInfo);
            return data;
        }

        public async Task<SignupResult> Create(Registration register)
        {
            var response = await PostAsync<Registration, SignupResult>("Create", register);
            return response;
        }

        public async Task<SessionData> SessionValidate(AppAuthInfo autoAppAuthInfo)
        {
            return await PostAsync<AppAuthInfo, SessionData>("SessionValidate", autoAppAuthInfo);
        }

        /// <summary>
        /// Sends the key and device ID as entered, without the lower-casing that ValidateLicenceKey
        /// applies, and returns the server's LicenceInfo.
        /// </summary>
        public async Task<LicenceInfo> RegisterLicenceKey2(string productKey, string machineID)
        {
            var info = await PostAsync<ProductRegistrationInfo, LicenceInfo>("RegisterLicenceKey2",
                new ProductRegistrationInfo()
                {
                    AppUID = QR.Instance.Plugins.GetEnvConfig().AppID,
                    LicenceKey = productKey,
                    DeviceUUID = machineID
                });

            return info;
        }

        /// <summary>
        /// MachineID is lower-cased before sending, so a null MachineID throws before any request
        /// is made. The reply is not read, so the caller learns only whether the call finishes.
        /// </summary>
        public async Task ValidateLicenceKey(License license)
        {
            await PostAsync<ProductRegistrationInfo>("ValidateLicenceKey",
                new ProductRegistrationInfo()
                {
                    AppUID = QR.Instance.Plugins.GetEnvConfig().AppID,
                    LicenceKey = license.ProductKey,
                    DeviceUUID = license.MachineID.ToLower()
                });
        }

        public async Task<LicenceInfo> CreateFreeAppLicenceKey()
        {
            // This is the only licence call that sends the application ID as a name/value pair
            // rather than in a posted body.
            return await GetAsync<LicenceInfo>("CreateFreeAppLicenceKey", ("appID", QR.Instance.Plugins.GetEnvConfig().AppID));
        }

        public async Task<IList<LicenceInfo>> GetLicenceInfo()
        {
            return await GetAsync<IList<LicenceInfo>>("GetLicenceInfo");
        }

        public async Task<IList<LicenceInfo>> GetLicences()
        {
            return await GetAsync<IList<LicenceInfo>>("GetLicences");
        }

        public async Task SendResetPasswordRequest(AppForgotPassword resetPwdReqInfo)
        {
            await PostAsync("SendResetPasswordRequest", resetPwdReqInfo);
        }

        public async Task ResetPassword(AppResetPassword pwdResetInfo)
        {
            await PostAsync("ResetPassword", pwdResetInfo);
        }

        public async Task ChangePassword(AppUpdatePassword pwdResetInfo)
        {
            await PostAsync("ChangePassword", pwdResetInfo);
        }

        public async Task<CertificateValidity> GenerateCouponCode(AppCertificateValidationRequest request)
        {
            return await PostAsync<AppCertificateValidationRequest, CertificateValidity>("GenerateCouponCode", request);
        }

        public async Task<IEnumerable<CouponInfo>> GetCoupons(string userName)
        {
            return await GetAsync<IEnumerable<CouponInfo>>("GetCoupons", ("userName", userName));
        }

        public async Task<String> PingRaw()
        {
            return await (base.GetAsync<String>("PingRaw"));
        }

        public async Task StoreGCMToken(object tokenObject)
        {
            await PostAsync<object>("StoreGCMToken", tokenObject);
        }

        public async Task<AppSubscription> GetAppSubscription()
        {
            return await GetAsync<AppSubscription>("GetAppSubscription");
        }

        /// <summary>
        /// GetAsync2 is used where no reply value is wanted; the two named pairs carry the device
        /// and the key to the action.
        /// </summary>
        public async Task UnregisterDeviceByUUID(String uuid, String licenceKey)
        {
            await GetAsync2("UnregisterDeviceByUUID", ("uuid", uuid), ("licenceKey", licenceKey));
        }

        public async Task<PingResponse> PingValidate()
        {
            return await GetAsync<PingResponse>("PingValidate");
        }

        /// <summary>
        /// Both one-time-code calls pass their values as named pairs through GetAsync2 and return
        /// nothing, so success is judged only by the call completing.
        /// </summary>
        public async Task VerifyMobileOTP(String username, String otp)
        {
            await GetAsync2("VerifyMobileOTP", ("username", username), ("otp", otp));
        }
        public async Task GenerateMobileOTP(String username, String mobilenumber)
        {
            await GetAsync2("GenerateMobileOTP", ("username", username), ("mobilenumber", mobilenumber));
        }
        public async Task<Boolean> HasAcceptedTerms()
        {
            return await base.GetAsync<Boolean>("HasAcceptedTerms");
        }

        public async Task<Boolean> AcceptFreeLicenceTerms()
        {
            return await base.GetAsync<Boolean>("AcceptFreeLicenceTerms");
        }
    }
}
