/*
 * Carries a license and a product key, plus an OnRegister callback that takes a key string and
 * asynchronously returns a License.
 */
using ObvoRio.Infrastructure;
using System;
using System.Threading.Tasks;
using static ObvoRio.Infrastructure.LicenseManager;

namespace QRModels.ViewModels
{
    public class ProductRegistrationResponse
    {
        public License License { get; set; }
        public string Productkey { get; set; }
        public Func<string, Task<License>> OnRegister { get; set; }
    }
}
