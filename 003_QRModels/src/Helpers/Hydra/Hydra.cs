/*
 * Splits a secure e-book container at its first newline byte. The bytes before it are the header
 * as UTF-8 JSON, and the bytes after it are decrypted with the passphrase. The header's format
 * version is checked before any decryption takes place, and only its major number has to match
 * SEBVersion.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Taltevo.CommonTypes;
using Utilities;

namespace Hydra
{
    /// <summary>
    /// Reads secure e-book (SEB) containers: a first line with the header as JSON, then the document,
    /// AES-encrypted with the build's passphrase (Utilities.Protection).
    /// </summary>
    public class Hydra
    {
        public const string SEBVersion = "1.0";

        public static bool IsCompatible(string sebVersion)
        {
            // Only the major numbers are compared. For example, "1.3" is accepted against "1.0",
            // while "2.0" and unparsable values such as null are rejected.
            return Version.TryParse(sebVersion, out var v) && v.Major == Version.Parse(SEBVersion).Major;
        }

        public static void CheckCompatibility(string sebVersion)
        {
            if (!IsCompatible(sebVersion))
                throw new NotSupportedException($"E-book format {sebVersion} is not supported by this version of the app. Please update the app.");
        }

        public SEB Decode(byte[] content, string passPhrase, Action<double> progress = null)
        {
            if (content == null || content.Length == 0) throw new InvalidDataException("The e-book is empty");
            // The first newline ends the header, so the header JSON must not contain a raw
            // newline.
            var lineEnd = Array.IndexOf(content, (byte)'\n');
            if (lineEnd < 0) throw new InvalidDataException("Not an e-book container");
            var header = JsonConvert.DeserializeObject<SEBHeader>(Encoding.UTF8.GetString(content, 0, lineEnd));
            CheckCompatibility(header.Version);
            // The body leaves out both the header and the newline. For example, 100 bytes with the
            // newline at index 20 leave 79 body bytes, starting at index 21.
            var body = new byte[content.Length - lineEnd - 1];
            Buffer.BlockCopy(content, lineEnd + 1, body, 0, body.Length);
            var seb = new SEB { Header = header, ContentBytes = Protection.Decrypt(body, passPhrase), PassPhrase = passPhrase };
            // Progress is reported only once, as 100, after decryption has finished.
            progress?.Invoke(100);
            return seb;
        }
    }
}
