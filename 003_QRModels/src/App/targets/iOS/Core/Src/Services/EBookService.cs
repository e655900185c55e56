/*
 * Wraps the e-publishing endpoints of a remote service as typed async calls on the shared client
 * base. The constructor fixes one base address: the given url, or the environment's production
 * base url when none is passed, with "EPublishing/" appended. Search, publish and content-saving
 * calls send their argument as a POST body. Lookups pass their arguments as named query pairs
 * through GetAsync. The methods keep no state of their own, so they can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Taltevo.CommonTypes;
using QRModels.ViewModels;
using QRModels.Infrastructure;

namespace QRModels.Services
{
	public class EBookService : ObvoRio.Services.ClientServiceBase
	{
		/// <summary>
		/// The suffix is appended with no separator. A url ending in "/api/" gives
		/// "/api/EPublishing/", while a url without a trailing slash runs straight into the suffix.
		/// </summary>
		public EBookService(IDevice device, ILoggingService logger, IDispatcher dispatcher, IQREnvironment environment, string url = null)
			:base(device, logger, dispatcher, (url ?? environment.ProdBaseUrl) + "EPublishing/")
		{ }

		public async Task<Types.SearchResult<Taltevo.CommonTypes.EBook>> SearchEBooks(EBookSearchCriteria criteria)
		{
			return await PostAsync<EBookSearchCriteria, Types.SearchResult<Taltevo.CommonTypes.EBook>>("SearchEBooks", criteria);
		}

		public async Task<Types.SearchResult<Taltevo.CommonTypes.EBook>> SearchEBooks2(EBookSearchCriteria criteria)
		{
			return await PostAsync<EBookSearchCriteria, Types.SearchResult<Taltevo.CommonTypes.EBook>>("SearchEBooks2", criteria);
		}

		public async Task<Types.SearchResult<Taltevo.CommonTypes.EBook>> SearchEBooks3(EBookSearchCriteria criteria)
		{
			return await PostAsync<EBookSearchCriteria, Types.SearchResult<Taltevo.CommonTypes.EBook>>("SearchEBooks3", criteria);
		}

		public async Task<Taltevo.CommonTypes.EBook> PublishEbook(EBookCreateInfo ebook)
		{
			return await PostAsync<EBookCreateInfo, Taltevo.CommonTypes.EBook>("PublishEbook", ebook);
		}

		public async Task SaveEbookContent(EBookContentInfo contentInfo)
		{
			await PostAsync("SaveEbookContent", contentInfo);
		}

		public async Task PublishEbookBuild(EBookBuildAddParams build)
		{
			await PostAsync("PublishEbookBuild", build);
		}

		/// <summary>
		/// ayrWrapped defaults to true, so callers that omit it still send the flag as true along
		/// with the uuid and format pairs.
		/// </summary>
		public async Task<String> GetEBookLink(string uuid, EBookFormat format, bool ayrWrapped = true)
		{
			return await GetAsync<String>("GetEBookLink",
				("uuid", uuid),
				("format", format),
				("ayrWrapped", ayrWrapped)
				);
		}

		public async Task<String> GetPassPhrase(string uid)
		{
			return await GetAsync<String>("GetPassPhrase",
				("uid", uid)
				);
		}

		public async Task<QRTypes.MellelixAppInfo> GetAppInfo()
		{
			return await GetAsync<QRTypes.MellelixAppInfo>("GetAppInfo");
		}

		public async Task<Taltevo.CommonTypes.EBook> GetLatestAccessibleBuild(long ID)
		{
			return await GetAsync<Taltevo.CommonTypes.EBook>("GetLatestAccessibleBuild",
				("ID", ID));
		}

		/// <summary>
		/// Nothing comes back to the caller; the task completes when the GetAsync2 request does.
		/// </summary>
		public async Task RequestAccess(string accessKey)
		{
			await GetAsync2("RequestAccess", ("accessKey", accessKey));
		}

		public async Task<IList<OMInfo>> GetOMList(string uid, int pageIndex)
		{
			return await GetAsync<IList<OMInfo>>("GetOMList",
				("uid", uid),
				("pageIndex", pageIndex));
		}
	}
}
