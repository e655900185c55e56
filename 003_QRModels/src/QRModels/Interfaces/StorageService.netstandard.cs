/*
 * Keeps app data in files named from the app name under the path provider's storage folder:
 * authentication data encrypted with a passphrase the caller supplies, and a licence stored as
 * plain text. GetData and SetData are overridable defaults that store nothing.
 */
using QRModels.ViewModels;
using System;
using System.IO;

namespace QRModels.Interfaces
{
  public class StorageService : IStorageService
  {
    string appName { get; set; }

    IPathProvider PathProvider { get; set; }

    string AuthFileName { get => PathProvider?.GetAppStoragePath(appName + "_auth.dat"); }
    string AuthFileNameBackup { get => PathProvider?.GetAppStoragePath(appName + "_auth_bak.dat"); }

    string LicenceFile
    {
      // The extension is appended after the path is resolved, giving the app name plus .lix.
      get { return PathProvider.GetAppStoragePath(appName) + ".lix"; }
    }

    public StorageService(IQREnvironment options, IPathProvider pathProvider)
    {
      appName = options.AppName;
      PathProvider = pathProvider;
    }

    public string GetAuthData(string passPhrase)
    {
      // Any failure to read or decrypt the file yields null, and so does a missing file.
      try
      {
        var f = AuthFileName;
        if (File.Exists(f))
        {
          return Utilities.Protection.OpenSSLDecrypt2(File.ReadAllText(f), passPhrase);
        }
      }
      catch (Exception)
      {
      }

      return null;
    }

    public void PersistAuthData(string authData, string passPhrase)
    {
      // Overwrites any earlier auth file and writes only the encrypted text of the result.
      File.WriteAllText(AuthFileName, Utilities.Protection.OpenSSLEncrypt2(authData, passPhrase).encrypted);
    }

    public string GetLicence()
    {
      if (File.Exists(LicenceFile))
      {
        return File.ReadAllText(LicenceFile);
      }

      return null;
    }

    public void StoreLicence(string licence)
    {
      File.WriteAllText(LicenceFile, licence);
    }

    public virtual string GetData(string name, string defaultVal)
    {
      return defaultVal;
    }

    public virtual void SetData(string name, string value)
    {
    }

    public void ClearAuthData()
    {
      File.Delete(AuthFileName);
    }
  }
}
