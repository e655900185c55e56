/*
 * The base class for search criteria: keyword, name, date range, a negation flag and paging. The
 * paging is kept in two properties that start out as one shared PageInfo.
 */
using System.Runtime.Serialization;
using Taltevo.CommonTypes.Types;
using Types;


namespace Taltevo.CommonTypes
{
    [DataContract]
    public class SearchCriteriaBase : ISearchCriteria
    {
        public SearchCriteriaBase()
        {
            // Sets a first page of 100 items with an unknown total. The single instance goes to
            // both properties, so changing one's fields changes the other's. Deserialization skips
            // this constructor.
            PageInfo pe = new PageInfo()
            {
                FetchCount = 100,
                PageIndex = 1,
                TotalItemsCount = null
            };
            this.PageData = pe;
            this.PagingData = pe;
        }

        [DataMember]
        public PageInfo PagingData { get; set; }

        [DataMember]
        public PageInfo PageData { get; set; }

        [DataMember]
        public string Keyword { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public DateRange Dates { get; set; }

        public void SetPageInfo(PageInfo pageInfo)
        {
            this.PageData = this.PagingData = pageInfo;
        }

        [DataMember]
        public bool Negate { get; set; }
    }
}
