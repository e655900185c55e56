/*
 * Two formats share one key derivation and one cipher routine. The salted forms,
 * OpenSSLEncrypt2/OpenSSLDecrypt2 (base64) and Encrypt/Decrypt (raw bytes), prefix the cipher text
 * with the header and a fresh 8-byte salt and rebuild key and IV from passphrase plus salt.
 * OpenSSLEncrypt/OpenSSLDecrypt take key and IV directly and carry no header. Security wraps the
 * salted text form with a default passphrase.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Utilities
{
    /// <summary>
    /// OpenSSL-compatible AES-256-CBC encryption of text: "Salted__" + salt + cipher text, base64,
    /// with the key and IV derived from a passphrase (EVP_BytesToKey, MD5), or given explicitly.
    /// </summary>
    public static class Protection
    {
        static readonly byte[] SaltHeader = Encoding.ASCII.GetBytes("Salted__");

        /// <summary>
        /// The returned key and IV come from this call's fresh salt, so they differ on every call.
        /// </summary>
        public static (string encrypted, byte[] key, byte[] IV) OpenSSLEncrypt2(string plainText, string passphrase)
        {
            var salt = new byte[8];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(salt);
            var (key, iv) = DeriveKeyAndIV(passphrase, salt);
            var cipher = Transform(Encoding.UTF8.GetBytes(plainText), key, iv, true);
            // Layout before base64: bytes 0-7 header, 8-15 salt, 16 onward cipher text; decryption
            // reads these offsets back.
            return (Convert.ToBase64String(SaltHeader.Concat(salt).Concat(cipher).ToArray()), key, iv);
        }

        public static string OpenSSLDecrypt2(string encrypted, string passphrase)
        {
            var data = Convert.FromBase64String(encrypted);
            // Only the header is checked here; a wrong passphrase is not detected until Transform.
            if (!data.Take(8).SequenceEqual(SaltHeader)) throw new CryptographicException("Not an OpenSSL salted cipher text");
            var (key, iv) = DeriveKeyAndIV(passphrase, data.Skip(8).Take(8).ToArray());
            return Encoding.UTF8.GetString(Transform(data.Skip(16).ToArray(), key, iv, false));
        }

        /// <summary>Encrypts with the given key and IV; the passphrase is not used for the key then.</summary>
        public static string OpenSSLEncrypt(string plainText, string passphrase, byte[] key, byte[] IV)
            => Convert.ToBase64String(Transform(Encoding.UTF8.GetBytes(plainText), key, IV, true));

        /// <summary>
        /// Expects bare base64 cipher text without header or salt, the form OpenSSLEncrypt writes;
        /// passphrase is not used.
        /// </summary>
        public static string OpenSSLDecrypt(string encrypted, string passphrase, byte[] key, byte[] IV)
            => Encoding.UTF8.GetString(Transform(Convert.FromBase64String(encrypted), key, IV, false));

        public static byte[] Encrypt(byte[] data, string passphrase)
        {
            var salt = new byte[8];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(salt);
            var (key, iv) = DeriveKeyAndIV(passphrase, salt);
            return SaltHeader.Concat(salt).Concat(Transform(data, key, iv, true)).ToArray();
        }

        public static byte[] Decrypt(byte[] data, string passphrase)
        {
            // Unlike OpenSSLDecrypt2, the first 8 bytes are skipped without being checked against
            // the header.
            var (key, iv) = DeriveKeyAndIV(passphrase, data.Skip(8).Take(8).ToArray());
            return Transform(data.Skip(16).ToArray(), key, iv, false);
        }

        /// <summary>
        /// EVP_BytesToKey with MD5 and one round: each 16-byte block is MD5(previous block +
        /// passphrase + salt), starting from an empty block, so three blocks fill the 48 bytes.
        /// Bytes 0-31 are the AES-256 key and 32-47 the IV.
        /// </summary>
        static (byte[] key, byte[] iv) DeriveKeyAndIV(string passphrase, byte[] salt)
        {
            // A null passphrase is treated as empty.
            var pass = Encoding.UTF8.GetBytes(passphrase ?? string.Empty);
            var derived = new byte[48];
            var block = new byte[0];
            using (var md5 = MD5.Create())
            {
                // The increment reads block.Length after the new hash is assigned, so filled goes
                // 0, 16, 32, 48 even though block starts empty.
                for (var filled = 0; filled < 48; filled += block.Length)
                {
                    block = md5.ComputeHash(block.Concat(pass).Concat(salt).ToArray());
                    Buffer.BlockCopy(block, 0, derived, filled, Math.Min(block.Length, 48 - filled));
                }
            }
            return (derived.Take(32).ToArray(), derived.Skip(32).Take(16).ToArray());
        }

        static byte[] Transform(byte[] data, byte[] key, byte[] iv, bool encrypt)
        {
            using (var aes = Aes.Create())
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                using (var transform = encrypt ? aes.CreateEncryptor(key, iv) : aes.CreateDecryptor(key, iv))
                using (var output = new MemoryStream())
                {
                    // Disposing the CryptoStream before ToArray writes the final padded block when
                    // encrypting and strips the padding when decrypting; reading output earlier
                    // would miss the last block.
                    using (var crypto = new CryptoStream(output, transform, CryptoStreamMode.Write))
                        crypto.Write(data, 0, data.Length);
                    return output.ToArray();
                }
            }
        }
    }

    /// <summary>Symmetric encryption of short strings (URL ids) and hashing.</summary>
    public static class Security
    {
        /// <summary>
        /// Passphrase used when a caller passes no key.
        /// </summary>
        const string DefaultKey = "obvorio.content";

        /// <summary>
        /// The random salt makes the output differ on each call for the same text; DecryptString
        /// reads any of them with the same key.
        /// </summary>
        public static string EncryptString(string plainText, string key = null)
            => Protection.OpenSSLEncrypt2(plainText, key ?? DefaultKey).encrypted;

        public static string DecryptString(string text, string key = null)
            => Protection.OpenSSLDecrypt2(text, key ?? DefaultKey);

        public static string ComputeHashString(string text)
        {
            // Gives 64 lowercase hex characters; null is hashed as the empty string.
            using (var sha = SHA256.Create())
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty)).Select(b => b.ToString("x2")));
        }
    }
}
