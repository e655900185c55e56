/*
 * Declares the content cache. It looks up content metadata by id and entity type, keeps bookmarks,
 * and reads and stores content bytes together with whether they are encrypted. It also clears
 * e-book builds and the whole cache, and repeats the e-book members of IEBookManager.
 */
using HydraLib;
using HydraLib.Attributes;
using ObvoRio.BackingStore;
using ObvoRio.ViewModels;
using ObvoRio.ViewModels.Adhoc;
using ObvoRio.Wrappers;
using QRConstants;
using QRModels.Infrastructure;
using QRModels.ViewModels;
using Taltevo.CommonTypes;
using System.Collections.Generic;
using System.Threading.Tasks;
using static QRConstants.QRConstants;

namespace QRModels.Interfaces
{
	public interface IContentCacheService
	{
		ContentMeta GetContentMeta(long pid, OMTypes.EntityType eType);
		Task<bool> Bookmark(IContent content);
		Task<IList<ContentMeta>> GetBookmarked();
		Task<bool> Unbookmark(IContent content);
		bool IsCached(IContent vm);
		/// <summary>
		/// Returns the bytes with a flag saying whether they are encrypted; the format defaults to
		/// PDF.
		/// </summary>
		Task<(byte[] data, bool encrypted)> GetContent(IContent vm, ObvoRio.Infrastructure.StreamFormat format = ObvoRio.Infrastructure.StreamFormat.PDF);
		/// <summary>
		/// The encrypted flag defaults to true when the caller does not pass it.
		/// </summary>
		Task StoreContent(IContent contentVM, byte[] data, bool encrypted = true);
		Task ClearEBookBuilds();
		Task<string> GetPassPhrase(string uid);
		Task RemoveEBook(EBookViewModel vm);
		Task RemoveAllEBooks();
		Task UpdateEBook(EBookViewModel vm, string uid, byte[] data = null, bool clearContent = false);
		bool NeedsUpdate(EBookViewModel vm);
		bool IsDownloaded(long ID);
		bool IsDownloaded(string UID);
		Task<IList<EBookViewModel>> GetDownloadedBooks();
		Task<byte[]> GetContent(string uid);
		string GetUID(EBookViewModel vm);
		Task ClearCache();
	}
}
