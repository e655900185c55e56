/*
 * Answers device and app queries for the shared view models from Xamarin.Essentials, the platform
 * IDeviceIdentifier service and the persisted Preferences store. The app ID is captured from the
 * environment options at construction and returned unchanged.
 */
using Newtonsoft.Json;
using ObvoRio.Infrastructure;
using ObvoRio.ViewModels;
using Xamarin.Forms.Xaml;
using QRMobile.Infrastructure;
using QRMobile.Views;
using System;
using System.Collections.Generic;
using Taltevo.CommonTypes;
using QRModels.ViewModels;
using Utilities;

namespace ObvoRio.VMImplememtation
{
    public class QRDevice : QRModels.ViewModels.IDevice
    {
        string _appID;
        public QRDevice(QRModels.ViewModels.IQREnvironment options)
        {
            _appID = options.AppID;
        }
        public Taltevo.CommonTypes.DeviceIdiom GetIdiom()
        {
            return DeviceIdiom.Mobile;
        }

        public string GetPlatform()
        {
            return Xamarin.Essentials.DeviceInfo.Platform.ToString();
        }

        /// <summary>
        /// GetMachineID and GetUUID both return the same platform device identifier.
        /// </summary>
        public string GetMachineID()
        {
            return Xamarin.Forms.DependencyService.Get<IDeviceIdentifier>().GetDeviceId();
        }

        public string GetMachineName()
        {
            return Environment.MachineName;
        }

        public string GetOSVersion()
        {
            return Xamarin.Essentials.DeviceInfo.VersionString;
        }

        public string GetUUID()
        {
            return Xamarin.Forms.DependencyService.Get<IDeviceIdentifier>().GetDeviceId();
        }

        public string GetVersion()
        {
            
            return Xamarin.Essentials.DeviceInfo.Version.ToString();
        }

        public string GetModel()
        {
            return Xamarin.Essentials.DeviceInfo.Model;
        }

        public string GetManufacturer()
        {
            return Xamarin.Essentials.DeviceInfo.Manufacturer;
        }

        /// <summary>
        /// iOS and Android ask the platform service for the app version; any other runtime falls
        /// back to the executing assembly's version.
        /// </summary>
        public string GetAppVersion()
        {
            switch (Xamarin.Forms.Device.RuntimePlatform)
            {
                case Xamarin.Forms.Device.iOS:
                case Xamarin.Forms.Device.Android:
                    return Xamarin.Forms.DependencyService.Get<IDeviceIdentifier>().GetAppVersion();
            }
            
            return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        public void Store(string name, string value)
        {
            // A null value removes the key instead of storing it, so a later Get returns the empty
            // string.
            if(null == value)
            {
                Xamarin.Essentials.Preferences.Remove(name);   
                return;
            }
            Xamarin.Essentials.Preferences.Set(name, value); 
        }

        public string Get(string name)
        {
            // Missing keys read as the empty string rather than null.
            return Xamarin.Essentials.Preferences.Get(name, string.Empty);
        }

        public string GetAppID()
        {
            return _appID;
        }
    }
}
