/*
 * An optional date span with a day count and a readable text form.
 */
using System;
using System.Runtime.Serialization;

namespace Taltevo.CommonTypes
{
    [DataContract]
    public class DateRange
    {
        [DataMember]
        public DateTime? FromDate { get; set; }

        [DataMember]
        public DateTime? ToDate { get; set; }

        public double DiffDays()
        {
            // Null ends become DateTime.MinValue. Both null gives 0, and only ToDate set gives a
            // very large span. Fractional days are kept, so a 36-hour span gives 1.5.
            return (this.ToDate.GetValueOrDefault() - this.FromDate.GetValueOrDefault()).TotalDays; 
        }

        public override string ToString()
        {
            return string.Format("Range (From : {0}, To : {1})", this.FromDate, this.ToDate);
        }
    }
}
