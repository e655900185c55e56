/*
 * Implements ICrypto by passing each call's arguments on unchanged to static helpers and returning
 * their results. AESEncrypt and AESDecrypt go to Security, and the SSL pairs go to Protection. No
 * state is kept between calls.
 */
using Utilities;
using QRModels.Interfaces;

namespace QRModels.Helpers
{
    public class Crypto : ICrypto
    {
        /// <summary>
        /// The optional key defaults to null and is passed on as null; Security alone decides what
        /// a null key means.
        /// </summary>
        public string AESDecrypt(string text, string key = null)
        {
            return Security.DecryptString(text, key);
        }

        public string AESEncrypt(string plainText, string key = null)
        {
            return Security.EncryptString(plainText, key);
        }

        public string SSLDecrypt(string encrypted, string passphrase, byte[] key, byte[] IV)
        {
            return Protection.OpenSSLDecrypt(encrypted, passphrase, key, IV);
        }

        public string SSLDecrypt2(string encrypted, string passphrase)
        {
            return Protection.OpenSSLDecrypt2(encrypted, passphrase);
        }

        public string SSLEncrypt(string plainText, string passphrase, byte[] key, byte[] IV)
        {
            return Protection.OpenSSLEncrypt(plainText, passphrase, key, IV);
        }

        /// <summary>
        /// Unlike SSLEncrypt, this returns the salt and IV in a tuple together with the cipher
        /// text.
        /// </summary>
        public (string cipherText, byte[] salt, byte[] iv) SSLEncrypt2(string plainText, string passphrase)
        {
            return Protection.OpenSSLEncrypt2(plainText, passphrase);
        }
    }
}
