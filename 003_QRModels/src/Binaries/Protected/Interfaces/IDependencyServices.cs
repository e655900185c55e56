/*
 * Declares three service contracts: string encryption and decryption with passphrases, keys and
 * IVs; a factory that returns the app's IQRPlugins; and a store for auth data, a licence and named
 * string settings.
 */
using System.Security.Cryptography;
using QRModels.ViewModels;

namespace QRModels.Interfaces
{
    public interface ICrypto
    {
        string SSLEncrypt(string plainText, string passphrase, byte[] key, byte[] IV);
        (string cipherText,byte[] salt,byte[] iv) SSLEncrypt2(string plainText, string passphrase);
        string SSLDecrypt(string encrypted, string passphrase, byte[] key, byte[] IV);
        string SSLDecrypt2(string encrypted, string passphrase);
        string AESEncrypt(string plainText, string key = null);
        string AESDecrypt(string text, string key = null);
    }

    public interface IQRPluginFactory
    {
        IQRPlugins GetPlugin();
    }

    public interface IStorageService
    {
        /// <summary>
        /// SessionManager reads and writes its session JSON here with one constant passphrase, and
        /// treats a null result as no saved session.
        /// </summary>
        string GetAuthData(string passPhrase);
        void PersistAuthData(string authData, string passPhrase);
        void ClearAuthData();
   
        string GetLicence();
        void StoreLicence(string licence);
   
        string GetData(string name, string defaultVal = null);
        void SetData(string name, string value); 
    }
}
