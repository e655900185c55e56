/*
 * Maps keyword search results onto typed objects. AlgoliaSearchCriteria is keyword criteria that
 * start with a fresh PageInfo. AlgoliaSearchItem mirrors one returned hit, and its nested Result
 * and ItemInfo classes hold the highlighted keyword and item fields.
 */
using Taltevo.CommonTypes;
using System;
namespace QRModels.ViewModels
{
    public class AlgoliaSearchCriteria : KeywordSearchCriteria
    {
        public AlgoliaSearchCriteria():base()
        {            
            PagingData = new Types.PageInfo();
            // The page data is reset with the arguments 40 and 0 before any caller sets paging.
            PagingData.Clear(40, 0);
        }
    }

    public class AlgoliaSearchItem
    {
        /// <summary>
        /// The lower-case property names match the JSON fields of an Algolia hit, so
        /// deserialization can map them by name.
        /// </summary>
        public string keyword { get; set; }
        public string objectID { get; set; }
        public Result _highlightResult { get; set; }
        public DateTime? Date { get; set; }
        public double Rank { get; set; }

        public class ItemInfo
        {
            public string Etype { get; set; }
            public string Subject { get; set; }
            public string PID { get; set; }
            public string Date { get; set; }
            public string Title { get; set; }

        }
        public class Result
        {
            public string keyword { get; set; }
            public ItemInfo itemInfo { get; set; }
        }
    }
}
