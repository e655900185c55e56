/*
 * Provides platform helpers for the shared view models: a pack URI builder for image assets, a
 * document helper and a path provider. The path provider maps file names into the app data, cache
 * and asset locations.
 */
using ObvoRio.Infrastructure;
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using QRModels.Infrastructure;
using QRModels.ViewModels;
using Taltevo.CommonTypes;
using Utilities;

namespace ObvoRio.VMImplememtation
{
    public static class Methods
    {
        public static Uri ResourceUri(string name, string projName = "ObvoRio")
        {
            return new Uri("pack://application:,,,/" + projName + ";component/Assets/Images/" + name, UriKind.Absolute);
        }
    }
    public class DocExporter : QRModels.ViewModels.IDocumentHelper
    {
        public DocExporter(Xamarin.Forms.Page page)
        {
        }
        public byte[] DocxToPdf(byte[] docx)
        {
            return null;
        }

        public string GetPasswordFromUser()
        {
            string result = string.Empty;
            // Blocks the caller until the password prompt closes; a cancelled prompt yields null.
            Task.Run(async () =>
            {
                result = await Xamarin.Forms.Shell.Current.DisplayPromptAsync("Password", "Please type the password", "Ok", "Cancel");
            }).Wait();
            return result;
        }

        public MemoryStream HtmlToPdf(string html, PDFConversionOptions options)
        {
            return new MemoryStream();
        }
    }
    public class FilePathProvider : QRModels.ViewModels.IPathProvider
    {
        public string GetAppStoragePath(string filename)
        {
            return Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, filename);
        }

        public string GetAssetPath()
        {
            return Xamarin.Forms.DependencyService.Get<QRMobile.Infrastructure.IBaseUrl>().GetPath(string.Empty);
        }

        public string GetCloudbookPath(string uid)
        {
            // The cloudbooks folder is created on first use, and uid "abc" maps to
            // cloudbooks/abc.mellelix under the app data directory.
            string folder = GetAppStoragePath("cloudbooks");
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            return Path.Combine(folder, uid + ".mellelix");
        }

        public string GetTempPath(string filename)
        {
            // FillableFormViewModel keeps its downloaded form{ID}.pdf copies at paths built here.
            return Path.Combine(Xamarin.Essentials.FileSystem.CacheDirectory, filename);
        }
    }
}
