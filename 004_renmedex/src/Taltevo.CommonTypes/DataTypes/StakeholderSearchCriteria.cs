/*
 * Extends the customer search with stakeholder filters: customer types, coupon and validation
 * codes, nullable yes-or-no flags, branch, department, designation, group and mobile number.
 */
using System;
using System.Collections.Generic;
using OMTypes;
using Taltevo.CommonTypes;
using Types;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
namespace Taltevo.CommonTypes.DataTypes{
    [DataContract]
    [Serializable]
    public class StakeholderSearchCriteria : CustomerSearchCriteria {
        /// <summary>
        /// The base constructor runs first, so the 10-row page set here replaces any paging the
        /// base chose, and PagingData then points at that same PageInfo.
        /// </summary>
        public StakeholderSearchCriteria() {
            PageData = new PageInfo() { FetchCount = 10, PageIndex = 1, TotalItemsCount = null };
            PagingData = PageData;
        }
        [DataMember]
        public IList<long> CustTypes { get; set; }
        [DataMember]
        public string CouponCode { get; set; }
        [DataMember]
        public string ValidationCode { get; set; }
        /// <summary>
        /// A bool? has three states, so null stays distinct from false.
        /// </summary>
        [DataMember]
        public bool? HasValidatedHB { get; set; }
        [DataMember]
        public bool? HasCouponUsed { get; set; }
        [DataMember]
        public bool? HasEnabledNewsLetter { get; set; }
        [DataMember]
        public long? ValidationSeq { get; set; }
        /// <summary>
        /// Nullable so that null stays distinct from HeadOffice, which is 0.
        /// </summary>
        [DataMember]
        public BranchOffice? Branch { get; set; }
        [DataMember]
        public DepartmentType? Department { get; set; }
        [DataMember]
        public short? Designation { get; set; }
        [DataMember]
        public short? Group { get; set; }
        [DataMember]
        public string MobileNumber { get; set; }
    }
}
