/*
 * Describes one app subscription scheme: its type, local and international prices, validity,
 * features, access control and tenures. Helpers derive a name, a per-day price and a scheme type
 * code from these values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Taltevo.CommonTypes.DataTypes
{
    [DataContract(Namespace = "http://www.contracts.example")]
    [Serializable]
    public class AppSchemeInfo
    {
        [DataMember]
        public string ItemCode { get; set; }

        [DataMember]
        public AppSchemeType? SchemeType { get; set; }
        public string SchemeName
        {
            // Needs AccessControl to be set; when it is null, reading this throws
            // NullReferenceException.
            get { return this.AccessControl.PlanName; }
        }

        [DataMember]
        public short? SchemeTypeNew { get; set; }

        [DataMember]
        public decimal PriceLocal { get; set; }

        [DataMember]
        public decimal PriceIntl { get; set; }

        public decimal PricePerDay(DateTime start, DateTime end)
        {
            // TimeSpan.Days drops partial days, and Math.Round uses banker's rounding, so 1000
            // over a 3-day span gives 333.33. With less than one whole day the divisor is zero and
            // the decimal division throws.
            return Math.Round(this.PriceLocal / (end - start).Days, 2);
        }

        /// <summary>
        /// Only the local price decides this; PriceIntl is ignored.
        /// </summary>
        public bool IsFreeScheme => this.PriceLocal == 0.00M;

        [DataMember]
        public short ValidityDays { get; set; }

        [DataMember]
        public string Notes { get; set; }

        [DataMember]
        public bool IsEnabled { get; set; } = true;

        [DataMember]
        public IList<AppFeature> Features { get; set; }
        
        [DataMember]
        public SchemeAccessControl AccessControl { get; set; }

        [DataMember]
        public string IAPRef { get; set; }

        [DataMember]
        public bool EnablePurchase { set; get; }

        [DataMember]
        public IList<Tenure> Tenures { set; get; }

        [DataMember]
        public string Tenure { get; set; } = "Year";

        public short GetSchemeType()
        {
            // SchemeTypeNew wins when it is set. Otherwise the enum is cast to short, and a null
            // SchemeType yields 0.
            return this.SchemeTypeNew ?? (short)this.SchemeType.GetValueOrDefault();
        }
    }
}
