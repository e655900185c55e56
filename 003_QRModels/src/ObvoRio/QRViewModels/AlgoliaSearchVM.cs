/*
 * Runs a keyword search against an Algolia index and turns each hit's highlighted item entries
 * into view models, each given a rank and sorted newest first. PerformSearch queries the
 * "keywords" index, drops stop words from the query words and deserializes each hit's highlighted
 * ItemInfo array. It keeps only the entries whose title carries an <em> highlight marker. GetRank
 * scores each kept entry from the match data of the hit's keyword and ItemInfo. Paging and subject
 * changes do nothing here.
 */
using Algolia.Search.Clients;
using Algolia.Search.Models.Search;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QRModels.ViewModels;
using ObvoRio.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Utilities;

namespace ObvoRio.ViewModels
{
    public class AlgoliaSearchVM : SearchVM<AlgoliaSearchCriteria, AlgoliaSearchItemViewModel>
    {
        /// <summary>
        /// Query words are lowercased before this lookup, so a stop word is dropped whatever its
        /// case, and it does not count toward the word total used by GetRank.
        /// </summary>
        private static List<string> StopWords = new List<string>() { "what", "where", "when", "why", "how", "however", "are", "it", "is", "was", "at", "if", "while", "be", "of", "in", "a", "an", "the", "on", "and", "for", "perhaps", "since", "because" };
        public AlgoliaSearchVM() : base("Advanced Search", null, false, 40)
        {
            CanChangeSubject = false;
        }

        protected override void OnSubjectChanged(SubjectInfoViewModel subject)
        {
        }
        public override async Task LoadMore()
        {
        }
        protected override async Task<IList<AlgoliaSearchItemViewModel>> PerformSearch(AlgoliaSearchCriteria criteria)
        {
            List<AlgoliaSearchItemViewModel> results = new List<AlgoliaSearchItemViewModel>();

            // A null or empty keyword returns an empty list without contacting Algolia.
            if (string.IsNullOrEmpty(criteria.Keyword))
                return results;

            var client = new SearchClient(QRModels.Properties.Resources.appid, QRModels.Properties.Resources.algoliakey);
            var index = client.InitIndex("keywords");
            var query = new Query(criteria.Keyword)
            {
                AttributesToRetrieve = new List<string> { "keyword" },
                HitsPerPage = 500
            };

            var result = await index.SearchAsync<JObject>(query);
            // Splitting on single spaces means repeated spaces give empty strings, which are not
            // stop words and so count toward the word total.
            var keywords = criteria.Keyword.Split(' ').Where(k => !StopWords.Contains(k.ToLower())).ToList();
            foreach (var hit in result.Hits)
            {
                dynamic hitResult = hit["_highlightResult"]["ItemInfo"]["value"];
                string deserialized = hit["keyword"].ToString();
                foreach (var info in (AlgoliaSearchItem.ItemInfo[])JsonConvert.DeserializeObject<AlgoliaSearchItem.ItemInfo[]>(hitResult.ToString()))
                {
                    // Only entries whose highlighted title contains an <em> marker are kept,
                    // because those are the entries whose title matched the query.
                    if (info.Title.ToLower().Contains("<em>"))
                        results.Add(new AlgoliaSearchItemViewModel(new AlgoliaSearchItem() { objectID = hit["objectID"].ToString(), keyword = deserialized, _highlightResult = new AlgoliaSearchItem.Result() { keyword = hit["_highlightResult"]["keyword"]["value"].ToString(), itemInfo = info }, Rank = GetRank(hit["_highlightResult"]["keyword"], hit["_highlightResult"]["ItemInfo"], keywords.Count), Date = DateUtils.ParseDate(info.Date) }) { Keywords = criteria.Keyword.Split(' ').Where(k => !StopWords.Contains(k.ToLower())).ToList() }) ;

                }
            }

            // Entries with no parsed date sort as the default DateTime, so they come last.
            return results.OrderByDescending(r => r.Model.Date.GetValueOrDefault()).ToList().ToList();
        }
        /// <summary>
        /// If the keyword fully matched, maxRank is 100 times the matched share of query words, and
        /// it is 25 when that share is zero. The result is the ItemInfo matched share times
        /// maxRank. For example, with two query words, a full keyword match on one word and both
        /// words matched in ItemInfo, the result is 2/2 × 50 = 50.
        /// </summary>
        private double GetRank(dynamic keyword, dynamic highlightResult, int nWords)
        {
            double maxRank = 100;
            double proportion = 1;
            if (keyword["matchLevel"].ToString() == "full")
            {
                proportion *= (JsonConvert.DeserializeObject<IList<string>>((string)keyword["matchedWords"].ToString().Replace("\r\n", string.Empty))).Count() / ((double)nWords);
            }
            if (proportion == 0)
                maxRank = 25;
            else
                maxRank = maxRank * proportion;


            var matchLevel = highlightResult["matchLevel"].ToString().Replace("\r\n", string.Empty);            
            var matchedWords = (JsonConvert.DeserializeObject<IList<string>>(value: (string)highlightResult["matchedWords"].ToString().Replace("\r\n", string.Empty)));                
            return Math.Round(Math.Max(0, matchedWords.Count() / (double)nWords * maxRank), 2);
        }
    }
}
