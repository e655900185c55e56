/*
 * Puts e-book download, content, passphrase and removal calls behind the IEBookManager interface
 * by forwarding each one unchanged to an IContentCacheService, keeping no state of its own beyond
 * that service. The shared instance comes from the service provider on the first read of Instance.
 * Either constructor subscribes to the global logout event, so stored e-book builds are cleared
 * whenever the user logs out.
 */
using Newtonsoft.Json;
using OMTypes;
using QRModels.Interfaces;
using QRModels.ViewModels;
using QRTypes;
using ObvoRio.ViewModels;
using System.Collections.Generic;
using Taltevo.CommonTypes;
using System.Threading.Tasks;
using Utilities;
using ObvoRio.Services;
using Utilities.Storage;
using ObvoRio.Infrastructure;
using static ObvoRio.ViewModels.QR;

namespace QRModels.Infrastructure
{
  public class EBookManager : BaseViewModel, IEBookManager
  {
    /// <summary>
    /// Cache for Instance; it stays null until the first read, and the service provider is asked
    /// again on each later read for as long as it returns null.
    /// </summary>
    static IEBookManager _Instance = null;
    public static IEBookManager Instance
    {
      get
      {
        if (_Instance == null)
          _Instance = ServiceProvider.GetService(typeof(IEBookManager)) as IEBookManager;
        return _Instance;
      }
    }

    IContentCacheService ContentService { get; set; }

    private EBookManager()
    {
      // Uses the content cache supplied by Plugins, whereas the public constructor takes the
      // service as an argument.
      ContentService = Plugins.ContentCache;

      GlobalEventManager.Instance.OnLogout += Instance_OnLogout;
    }

    public EBookManager(IContentCacheService service)
    {
      ContentService = service;
      GlobalEventManager.Instance.OnLogout += Instance_OnLogout;
    }

    /// <summary>
    /// Logout handler; it awaits the clearing of the e-book builds held by the content service.
    /// </summary>
    private async void Instance_OnLogout()
    {
      await ContentService.ClearEBookBuilds();
    }

    public async Task<string> GetPassPhrase(string uid)
    {
      return await ContentService.GetPassPhrase(uid);
    }

    public async Task RemoveEbook(EBookViewModel vm)
    {
      await ContentService.RemoveEBook(vm);
    }

    public async Task RemoveAll()
    {
      await ContentService.RemoveAllEBooks();
    }
    public async Task UpdateEBook(EBookViewModel vm, string uid, byte[] data = null, bool clearContent = false)
    {
      await ContentService.UpdateEBook(vm, uid, data, clearContent);
    }
    public bool NeedsUpdate(EBookViewModel vm)
    {
      return ContentService.NeedsUpdate(vm);
    }
    public bool IsDownloaded(long ID)
    {
      return ContentService.IsDownloaded(ID);
    }
    public bool IsDownloaded(string UID)
    {
      return ContentService.IsDownloaded(UID);

    }
    public async Task<IList<EBookViewModel>> GetDownloadedBooks()
    {
      return await ContentService.GetDownloadedBooks();
    }

    public async Task<byte[]> GetContent(string uid)
    {
      return await ContentService.GetContent(uid);
    }

    public string GetUID(EBookViewModel vm)
    {
      return ContentService.GetUID(vm);
    }
  }
}
