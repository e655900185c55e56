/*
 * Supplies a fixed list of state names to a Telerik DataForm when it asks for the "States" key and
 * leaves every other key to the base provider.
 */
using System.Collections;
using Telerik.XamarinForms.Input.DataForm;

namespace QRMobile.Helpers
{
    /// <summary>The states and union territories of India, for the address form's "States" data source key.</summary>
    public class StatesDataSourceProvider : PropertyDataSourceProvider
    {
        /// <summary>
        /// The same array instance is returned on every request, as an IList, in the alphabetical
        /// order shown.
        /// </summary>
        static readonly string[] States =
        {
            "ANDAMAN AND NICOBAR ISLANDS", "ANDHRA PRADESH", "ARUNACHAL PRADESH", "ASSAM", "BIHAR", "CHANDIGARH", "CHHATTISGARH",
            "DADRA AND NAGAR HAVELI AND DAMAN AND DIU", "DELHI", "GOA", "GUJARAT", "HARYANA", "HIMACHAL PRADESH", "JAMMU AND KASHMIR",
            "JHARKHAND", "KARNATAKA", "KERALA", "LADAKH", "LAKSHADWEEP", "MADHYA PRADESH", "MAHARASHTRA", "MANIPUR", "MEGHALAYA",
            "MIZORAM", "NAGALAND", "ODISHA", "PUDUCHERRY", "PUNJAB", "RAJASTHAN", "SIKKIM", "TAMIL NADU", "TELANGANA", "TRIPURA",
            "UTTAR PRADESH", "UTTARAKHAND", "WEST BENGAL"
        };

        /// <summary>
        /// The key must equal "States" exactly, case included; a non-string key becomes null
        /// through the as-cast and, like any other key, goes to the base provider.
        /// </summary>
        public override IList GetSourceForKey(object key) => (key as string) == "States" ? States : base.GetSourceForKey(key);
    }
}
