/*
 * Wraps one build of an e-book and hands its download to the parent e-book view model, which
 * records a single DownloadingBuild. IsDownloading compares that build's UID with this one. The
 * three state properties are computed and raise nothing on their own, so RefreshProperties must be
 * called after the access or download state changes.
 */
using System.Threading.Tasks;
using ObvoRio.ViewModels;
using QRModels.Infrastructure;
using QRModels.ViewModels;
using Taltevo.CommonTypes;

namespace QRMobile.ViewModels
{
    /// <summary>One build of an e-book, as the e-book's page lists it: access, download state, and download.</summary>
    public class EBookBuildInfoViewModel : InfoViewModel<EBookBuildInfo, EBookBuildInfoViewModel>
    {
        public EBookBuildInfoViewModel() : base(null) { }

        public EBookBuildInfoViewModel(EBookBuildInfo model, EBookViewModel parent) : base(model)
        {
            Parent = parent;
        }

        public EBookViewModel Parent { get; }

        /// <summary>
        /// A null IsAccessible counts as not accessible.
        /// </summary>
        public bool IsAccessible => Model.IsAccessible.GetValueOrDefault();

        public bool IsDownloaded => EBookManager.Instance.IsDownloaded(Model.UID);

        public bool IsDownloading => Parent.IsDownloading && Parent.DownloadingBuild?.UID == Model.UID;

        public Task StartDownload() => Parent.StartDownload(Model);

        public void RefreshProperties()
        {
            OnPropertyChanged(nameof(IsAccessible));
            OnPropertyChanged(nameof(IsDownloaded));
            OnPropertyChanged(nameof(IsDownloading));
        }
    }
}
