/*
 * Client for the server's item endpoints: each method makes one request through the inherited
 * PostAsync or GetAsync, naming an action relative to the base address set in the constructor, and
 * returns the deserialized reply.
 */
using System.Net.Http.Headers;

using QRModels.Infrastructure;
using System.Threading.Tasks;
using QRModels.ViewModels;
using Taltevo.CommonTypes;

namespace ObvoRio.Services
{
    public class ItemsService : ClientServiceBase
    {
        /// <summary>
        /// The base address is url or, when url is null, env.WebBaseUrl, joined to "items/" by
        /// plain concatenation, so the given address must end with its own slash.
        /// </summary>
        public ItemsService(IDevice device, ILoggingService logger, IDispatcher dispatcher, IQREnvironment env, string url = null)
            : base(device, logger, dispatcher, (url ?? env.WebBaseUrl) + "items/")
        {
        }

        public async Task<SearchResult<ItemInfoSlim>> Search(ItemSearchCriteria2 criteria)
            => await PostAsync<ItemSearchCriteria2, SearchResult<ItemInfoSlim>>("Search", criteria);

        public async Task<System.Collections.Generic.IList<System.Collections.Generic.IList<DownloadLink>>> GetDownloads(string group)
            => await GetAsync<System.Collections.Generic.IList<System.Collections.Generic.IList<DownloadLink>>>("GetDownloads", ("group", group));

        public async Task<bool> RegisterNotifyStockAlarm(long itemID)
            => await GetAsync<bool>("RegisterNotifyStockAlarm", ("itemID", itemID));
    }
}
