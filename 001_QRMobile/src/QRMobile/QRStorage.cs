/*
 * Backs StorageService's key/value access with Xamarin.Essentials Preferences.
 */
using QRModels.Infrastructure;
using QRModels.Interfaces;
using QRModels.ViewModels;
using System.Collections.Generic;
using Xamarin.Essentials;

namespace ObvoRio.VMImplememtation
{
    internal class MobStorage: StorageService
    {
        public MobStorage(IQREnvironment options, IPathProvider pathProvider):base(options, pathProvider)
        {
        }

        public override string GetData(string name, string defaultVal)
        {
            // A missing key returns defaultVal unchanged.
            return Preferences.Get(name, defaultVal);
        }

        public override void SetData(string name, string value)
        {
            // A null value removes the key rather than storing it, so a later GetData returns the
            // caller's default.
            if (value == null)
            {
                Preferences.Remove(name);
                return;
            }
            Preferences.Set(name, value);
        }
    }
}
