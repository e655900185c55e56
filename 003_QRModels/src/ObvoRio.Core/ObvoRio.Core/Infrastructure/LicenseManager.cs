/*
 * Manages the app licence, kept as a JSON-serialized License in the storage plugin. CheckLicence
 * is the entry path. With a stored licence it revalidates the session if the app version changed,
 * then rebuilds the licence from the server. Without one it prompts for a product key. Either way
 * VerifyLicence decrypts the install ID, checks its machine field against this device, validates
 * with the server and reports the result through global events. GetNewInstallID and VerifyLicence
 * share the fixed key and IV.
 */
using Newtonsoft.Json;
using QRModels;
using QRModels.Exceptions;
using QRModels.Infrastructure;
using QRModels.Interfaces;
using QRModels.Services;
using QRModels.ViewModels;
using ObvoRio.ViewModels;
using Taltevo.CommonTypes;
using Taltevo.CommonTypes.DataTypes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Utilities;

namespace ObvoRio.Infrastructure
{
    /// <summary>
    /// Registers, stores and verifies the application licence
    /// </summary>
    public class LicenseManager : BaseViewModel
    {
        /// <summary>
        /// These static helpers pass straight through to the device plugin of the shared QR
        /// instance.
        /// </summary>
        public static string GetPlatform()
        {
            return QR.Instance.Plugins.Device.GetPlatform(); 
        }
        public static string GetModel()
        {
            return QR.Instance.Plugins.Device.GetModel(); 
        }
        public static string GetOSVersion()
        {
            return QR.Instance.Plugins.Device.GetOSVersion(); 
        }

        public static string GetMachineID()
        {
            return QR.Instance.Plugins.Device.GetMachineID();
        }

        public static string GetAppVersion()
        {
            return QR.Instance.Plugins.Device.GetAppVersion();
        }

        /// <summary>
        /// Checks if the licence file exists in the storage
        /// </summary>
        /// <returns></returns>
        private bool LicenseFileExists()
        {
            // A licence counts as present only when the stored string is non-empty, so after
            // ClearLicence stores null this is false.
            return (!string.IsNullOrEmpty(Storage.GetLicence()));
        }
        private IStorageService Storage { get; set; }

        private ISessionManager Session { get; set; }


        public static ILoggingService Log = QR.Instance.Plugins.Logger;


        /// <summary>
        /// Holds the Base64 of a fixed text; callers turn it back into bytes with FromBase64 before
        /// encrypting or decrypting.
        /// </summary>
        private static readonly string KEY = Convert.ToBase64String(Encoding.UTF8.GetBytes("<ENCRYPTION_KEY>"));

        /// <summary>
        /// Static fields are initialised before any instance initialiser runs, so IVJson is ready
        /// here even though it is declared below. Json.NET reads the Base64 strings in the JSON
        /// into the byte array properties.
        /// </summary>
        private KeyIV keyiv = JsonConvert.DeserializeObject<KeyIV>(IVJson.FromBase64());
        private static string IVJson = Convert.ToBase64String(Encoding.UTF8.GetBytes("{ 'a':'<KEY_BASE64>', 'b':'<IV_BASE64>' }"));

        public LicenseManager(ISessionManager session)
        {
            Session = session;
            Storage = Plugins.Storage;
        }

        /// <summary>
        /// Returns licence type
        /// </summary>
        /// <returns></returns>
        public string GetLicenceDescription()
        {
            // A missing stored licence gives "N/A" instead of an exception.
            var license = GetLicense();
            if (license == null)
                return "N/A";
            if (license.LicenceInfo.LicenceType == LicenceType.Free)
                return "Free Licence for personal use";
            else
            {
                return $"{license.LicenceInfo.AccessControl.PlanName} licence, Product ID : {license.ProductKey}";
            }
        }


        /// <summary>
        /// The record stored locally and sent for server validation. InstallID holds the encrypted
        /// identity, and MachineID is filled only by VerifyLicence.
        /// </summary>
        public class License
        {
            public string InstallID { get; set; }
            public string MachineID { get; set; }
            public string Name { get; set; }
            public string UserIdentification { get; set; }
            public string ProductKey { get; set; }
            public IDType IdentificationType { get; set; }
            public LicenceInfo LicenceInfo { get; set; }
            public override string ToString()
            {
                if (LicenceInfo.LicenceType == LicenceType.Free)
                {
                    return "Free Licence for personal use";
                }
                else
                {
                    return "Licence : " + LicenceInfo.AccessControl.PlanName;
                }
            }
        }

        /// <summary>
        /// Used only as the last two byte arrays passed to OpenSSLEncrypt and OpenSSLDecrypt.
        /// </summary>
        private class KeyIV
        {
            public byte[] a { get; set; }
            public byte[] b { get; set; }
        }

        /// <summary>
        /// Json.NET writes enums as numbers by default, so these values are what stored licences
        /// hold; GetNewInstallID only ever uses Email.
        /// </summary>
        public enum IDType
        {
            Aadhar = 0,
            GST = 1,
            PAN = 2,
            Email = 3,
        }

        public static void Initialize()
        {
            // Logs a device summary once; the machine ID is left out of it.
            Log.Info($"System Info - {GetPlatform()}, {GetModel()}, {GetOSVersion()}, {GetAppVersion()}");
        }

        public async Task UpdateAppVersion(License lic)
        {
            // A mismatch between the configured app version and the session's recorded version
            // triggers a session revalidation.
            if (QR.Instance.Plugins.GetEnvConfig().AppVersion != Session.Device.AppVersion)
            {
                await Session.ValidateSession();
            }
        }

        /// <summary>
        /// Checks if the installed app is licensed
        /// </summary>
        /// <returns></returns>
        public async Task<License> CheckLicence()
        {
            License lic;
            if (LicenseFileExists())
            {
                lic = GetLicense();
                try
                {
                    await UpdateAppVersion(lic);
                }
                catch (Exception ex)
                {
                    // A failed version update is only logged, so the licence check still goes on.
                    QR.Instance.Logger.Error(ex.ToString());
                }
                // The licence just read is replaced by one rebuilt from the server, so every start
                // refreshes and re-stores the local copy.
                lic = await RecreateLicence();
            }
            else
            {
                lic = PromptRegisterProduct();
            }
            // Both branches end here, so a newly registered licence is verified the same way as a
            // stored one.
            await VerifyLicence(lic);
            return lic;
        }

        public License PromptRegisterProduct()
        {

            var arg = new ProductRegistrationResponse { Productkey = string.Empty,
                OnRegister = async (productKey) =>
            {

                // An empty key falls back to the server's existing licence, or a new free one.
                if (string.IsNullOrEmpty(productKey))
                    return await RecreateLicence();

                License lic = GetNewInstallID(((AppUserDetail)Session.Session.Model).Account.UserEmail, ((AppUserDetail)Session.Session.Model).Account.Name, productKey);
                lic.LicenceInfo = await RegisterLicense(lic);
                return lic;
            }};
            // arg.License is read as soon as Execute returns; if it is still null, a
            // KeyNotFoundException ends the check.
            Plugins.PromptProductRegistration.Execute(arg);
            if (arg.License == null)
                throw new KeyNotFoundException("No licence found!");
            return arg.License;
        }

        private async Task<License> RecreateLicence()
        {
            try
            {
                // Takes the first licence the server lists; if the account has none, a free key is
                // created for it.
                var lic = (await Services.Session.GetLicenceInfo()).FirstOrDefault();
                if (lic == null)
                    lic = await Services.Session.CreateFreeAppLicenceKey();
                License nLic = GetNewInstallID(Session.AccountInfo.EmailAddress, Session.AccountInfo.Name, lic.LicenceKey);
                nLic.LicenceInfo = lic;
                // RegisterLicense also stores the licence locally, with the LicenceInfo returned
                // by the server.
                await RegisterLicense(nLic);
                return nLic;
            }
            catch (Exception ex)
            {
                // Logged and then rethrown, so CheckLicence or the prompt callback sees the
                // failure.
                Logger.Error(ex, ex.ToString());
                throw;
            }
        }



        /// <summary>
        /// Gets the license stored in local file system
        /// </summary>
        /// <returns></returns>
        public License GetLicense()
        {
            if (!LicenseFileExists())
                return null;
            return JsonConvert.DeserializeObject<License>(Storage.GetLicence());
        }

        // Returns the required host uniqueid based on external user input. So that OpenSSLDecrypt method can decode it back into UserEmail, MachineID and ProductKey
        public License GetNewInstallID(string email, string name, string productKey)
        {
            // The plaintext is email;Email;machine ID;product key;app ID, all uppercased. For
            // example, "user;Email;abc1;k9;7" becomes "USER;EMAIL;ABC1;K9;7", and VerifyLicence
            // reads index 2, "ABC1".
            var machineID = (GetMachineID()).ToUpper();
            // An empty key stops the build with an InvalidDataException before anything is
            // encrypted.
            if (string.IsNullOrEmpty(productKey))
                throw new InvalidDataException("Product key not found");
            var iid = Protection.OpenSSLEncrypt($"{email};{IDType.Email};{machineID};{productKey};{QR.Instance.Plugins.GetEnvConfig().AppID}".ToUpper(), KEY.FromBase64(),keyiv.a, keyiv.b);
            return new License {InstallID = iid, Name = name, UserIdentification = email, IdentificationType = LicenseManager.IDType.Email, ProductKey = productKey };
        }

        /// <summary>
        /// Registers the licence key with the session service and stores the licence locally
        /// </summary>
        /// <param name="license"></param>
        /// <returns></returns>
        public async Task<LicenceInfo> RegisterLicense(License license)
        {
            // Registers the key against the raw machine ID. The returned info is set on the
            // licence itself before it is stored, so the caller's own assignment of it adds
            // nothing new.
            var lkInfo = await Services.Session.RegisterLicenceKey2(license.ProductKey, GetMachineID());
            license.LicenceInfo = lkInfo;
            StoreLicense(license);
            return lkInfo;
        }

        /// <summary>
        /// Validates the licence against this machine and the server
        /// </summary>
        /// <param name="licence"></param>
        /// <returns></returns>
        private async Task VerifyLicence(License licence)
        {
            try
            {
                // Decrypts with the same key and IV that GetNewInstallID used to encrypt.
                string dec = Protection.OpenSSLDecrypt(licence.InstallID, KEY.FromBase64(), keyiv.a, keyiv.b);
                GetNewInstallID(licence.UserIdentification, licence.Name, licence.ProductKey);
                var mid = ((GetMachineID() as string).ToUpper());
                var dmid = dec.Split(';')[2];
                // Both IDs are uppercased, so only real device differences fail. The "Invalid
                // License!" message contains "invalid", so the invalid-licence handler below
                // catches it.
                if (mid != dmid) throw new Exception("Invalid License!");
                // Set before server validation so the server receives the decrypted machine ID.
                licence.MachineID = dmid;
                await Services.Session.ValidateLicenceKey(licence);
                await GlobalEventManager.Instance.Fire_OnLicenceValidated(licence);

            }
            catch (HttpRequestException ex)
            {
                // Network failures are only logged; no event fires, and CheckLicence still returns
                // the licence.
                Logger.Error(ex, ex.Message);
            }
            catch (Exception ex) when (ex.Message.ToLower().Contains("expired"))
            {
                // The filters run in order, so a message containing both "expired" and "invalid"
                // is handled as expired.
                await GlobalEventManager.Instance.Fire_LicenceExpired(ex);
            }
            catch (Exception ex) when
            (ex.Message.ToLower().Contains("limit exceeded") ||
            ex.Message.ToLower().Contains("invalid") ||
            ex.Message.ToLower().Contains("suspended") ||
            ex.Message.ToLower().Contains("approved"))
            {
                await GlobalEventManager.Instance.Fire_InvalidLicence(ex, licence);
            }
            catch (Exception ex)
            {
                // Any other failure is logged and shown to the user as a plain message.
                QR.Instance.Logger.Error(ex.ToString());
                await GlobalEventManager.Instance.Fire_ShowMessage("Error", ex.Message);
            }
        }

        /// <summary>
        /// Store license in local file system
        /// </summary>
        /// <param name="license"></param>
        private void StoreLicense(License license)
        {
            // The whole License is stored, including InstallID and the server's LicenceInfo.
            Storage.StoreLicence(JsonConvert.SerializeObject(license));
        }

        internal void ClearLicence()
        {
            // Storing null makes LicenseFileExists false, so the next CheckLicence prompts for
            // registration.
            Storage.StoreLicence(null);
        }
    }

}
