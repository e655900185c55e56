// Stand-in for Algolia.Search: a hosted search service. The client posts the query to the
// replacement server (QR_SERVER_URL), which searches its keyword index and answers as Algolia does.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Algolia.Search.Models.Search;
using Newtonsoft.Json;

namespace Algolia.Search.Clients
{
    public class SearchClient
    {
        static readonly HttpClient Http = new HttpClient();
        readonly string _appId;
        readonly string _apiKey;

        public SearchClient(string applicationId, string apiKey)
        {
            _appId = applicationId;
            _apiKey = apiKey;
        }

        public SearchIndex InitIndex(string indexName) => new SearchIndex(this, indexName);

        internal async Task<SearchResponse<T>> QueryAsync<T>(string indexName, Query query)
        {
            var host = Environment.GetEnvironmentVariable("QR_SERVER_URL");
            // Sends one request to one host, QR_SERVER_URL when set or else the application's DSN
            // host; Algolia's client instead retries across several hosts.
            var baseUrl = string.IsNullOrWhiteSpace(host) ? $"https://{_appId}-dsn.algolia.net/" : host.TrimEnd('/') + "/";
            var request = new HttpRequestMessage(HttpMethod.Post, $"{baseUrl}1/indexes/{Uri.EscapeDataString(indexName)}/query")
            {
                Content = new StringContent(JsonConvert.SerializeObject(new
                {
                    query = query.SearchQuery,
                    hitsPerPage = query.HitsPerPage,
                    attributesToRetrieve = query.AttributesToRetrieve
                }), Encoding.UTF8, "application/json")
            };
            request.Headers.Add("X-Algolia-Application-Id", _appId);
            request.Headers.Add("X-Algolia-API-Key", _apiKey);
            using (var response = await Http.SendAsync(request))
            {
                var text = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode) throw new HttpRequestException(text);
                return JsonConvert.DeserializeObject<SearchResponse<T>>(text);
            }
        }
    }

    public class SearchIndex
    {
        readonly SearchClient _client;

        internal SearchIndex(SearchClient client, string name)
        {
            _client = client;
            Name = name;
        }

        public string Name { get; }

        public Task<SearchResponse<T>> SearchAsync<T>(Query query) where T : class => _client.QueryAsync<T>(Name, query);
    }
}

namespace Algolia.Search.Models.Search
{
    public class Query
    {
        public Query(string searchQuery = null)
        {
            SearchQuery = searchQuery;
        }

        public string SearchQuery { get; set; }
        public IEnumerable<string> AttributesToRetrieve { get; set; }
        public int? HitsPerPage { get; set; }
    }

    public class SearchResponse<T>
    {
        public List<T> Hits { get; set; } = new List<T>();
        public int NbHits { get; set; }
    }
}
