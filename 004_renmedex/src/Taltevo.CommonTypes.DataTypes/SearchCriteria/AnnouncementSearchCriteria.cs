/*
 * Holds search criteria for announcements, adding date bounds, state flags and fetch options to
 * keyword search, and pages 20 items from the first page.
 */
using System;
using System.Runtime.Serialization;
using Taltevo.CommonTypes.Types;
using System.Xml.Serialization;

namespace Taltevo.CommonTypes.DataTypes
{
    [DataContract(Namespace = "https://www.contracts.example")]
    public class AnnouncementSearchCriteria : KeywordSearchCriteria
    {
        /// <summary>
        /// Runs after any base constructor and replaces only PagingData. PageData is left as the
        /// base set it, so the two may differ until SetPageInfo assigns both.
        /// </summary>
        public AnnouncementSearchCriteria()
        {
            this.PagingData = new PageInfo()
            {
                FetchCount = 20,
                PageIndex = 1
            };
        }

        [DataMember]
        public DateTime? FromDate { get; set; }

        [DataMember]
        public DateTime? ToDate { get; set; }

        [DataMember]
        public bool? IsSynchronized { get; set; }

        [DataMember]
        public bool? IsValidated { get; set; }

        [DataMember]
        public bool? IsNotified { get; set; }

        [DataMember]
        public bool FetchContent { get; set; }

        [DataMember]
        public bool FetchURL { get; set; }

        [DataMember]
        public long? PID { set; get; }
    }
}
