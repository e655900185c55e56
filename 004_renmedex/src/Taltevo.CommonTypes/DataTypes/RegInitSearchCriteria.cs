/*
 * Search filter for customer code, email and nullable activation and deletion flags, with paging
 * data and a keyword.
 */
using System;

using OMTypes;
using Taltevo.CommonTypes;
using Types;

namespace Taltevo.CommonTypes.DataTypes
{
	[System.Runtime.Serialization.DataContract]
	[Serializable]
	public class RegInitSearchCriteria : SearchCriteriaBase
    {
		[System.Runtime.Serialization.DataMember]
		public PageInfo PageData { get; set; }
		[System.Runtime.Serialization.DataMember]
		public string CustomerCode { get; set; }
		[System.Runtime.Serialization.DataMember]
		public string UserEmail { get; set; }
		[System.Runtime.Serialization.DataMember]
		public bool? IsActivated { get; set; }
		[System.Runtime.Serialization.DataMember]
		public bool? IsDeleted { get; set; }
		public PageInfo PagingData { get; set; }
		public string Keyword { get; set; }

		public RegInitSearchCriteria() {
			// Both properties point to the same PageInfo, 20 rows from page 1, so a change made
			// through either one shows in the other. Only PageData is a DataMember, and
			// DataContractSerializer skips constructors, so after deserialization PagingData is
			// null.
			PagingData = new PageInfo() { FetchCount = 20, PageIndex = 1, TotalItemsCount = null };
			PageData = PagingData;
		}
		
	}
}
