/*
 * Declares the e-book store: downloaded books, their content bytes and passphrases by UID,
 * download and update checks, updates, and removal. Its members match the e-book members of
 * IContentCacheService, which names the removal methods RemoveEBook and RemoveAllEBooks.
 */
using HydraLib.Attributes;
using ObvoRio.Services;
using ObvoRio.ViewModels;
using ObvoRio.ViewModels.Adhoc;
using ObvoRio.Wrappers;
using QRConstants;
using QRModels.Interfaces;
using QRModels.ViewModels;
using Taltevo.CommonTypes;
using System.Collections.Generic;
using System.Threading.Tasks;
using static QRConstants.QRConstants;

namespace QRModels.Infrastructure
{
	public interface IEBookManager
	{
		Task<byte[]> GetContent(string uid);
		Task<IList<EBookViewModel>> GetDownloadedBooks();
		Task<string> GetPassPhrase(string uid);
		bool IsDownloaded(long ID);
		bool IsDownloaded(string UID);
		bool NeedsUpdate(EBookViewModel vm);
		Task RemoveAll();
		Task RemoveEbook(EBookViewModel vm);
		string GetUID(EBookViewModel vm);
		Task UpdateEBook(EBookViewModel vm, string uid, byte[] data = null, bool clearContent = false);
	}
}
