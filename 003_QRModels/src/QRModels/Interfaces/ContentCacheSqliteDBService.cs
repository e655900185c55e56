/*
 * Caches downloaded content and e-book builds in a database through Entity Framework Core
 * contexts, and keeps each e-book build's bytes on disk as a password-protected zip file. The
 * constructor initializes the static ContentCacheDB members. Bookmarks, content metadata and the
 * downloaded-book list are passed straight to those static members, while every other method opens
 * its own context and disposes it before returning. E-book bytes move from the database to disk:
 * UpdateEBook writes the zip and leaves an empty byte array in the database, and GetContent(uid)
 * reads the zip or moves any bytes still in the database into one. Each zip's password is the hash
 * of its build UID, and removal deletes a build's file before its rows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using QRModels.Infrastructure;
using OMTypes;
using QRModels.ViewModels;
using QRTypes;
using Taltevo.CommonTypes;
using ObvoRio.BackingStore;
using ObvoRio.Infrastructure;
using ObvoRio.ViewModels;
using Microsoft.EntityFrameworkCore;
using Utilities;

namespace QRModels.Interfaces
{
    public class ContentCacheSqliteDBService : IContentCacheService
    {
        private ILoggingService logger;
        private IPathProvider pathProvider;
        public ContentCacheSqliteDBService(IQREnvironment env, ILoggingService logger, IPathProvider pathProvider)
        {
            this.logger = logger;
            this.pathProvider = pathProvider;
            // Runs on every construction of this service, before any method below opens a context
            // of its own.
            ContentCacheDB.Initialize(env.AppName, pathProvider);
        }

        public async Task<bool> Bookmark(IContent content)
        {
            return await ContentCacheDB.Bookmark(content);
        }
        public async Task<IList<ContentMeta>> GetBookmarked()
        {
            return await ContentCacheDB.GetBookmarked();
        }
        public ContentMeta GetContentMeta(long pid, OMTypes.EntityType eType)
        {
            return ContentCacheDB.GetContentMeta(pid, eType);
        }

        public async Task<bool> Unbookmark(IContent content)
        {
            return await ContentCacheDB.Unbookmark(content);
        }

        /// <summary>
        /// Matches on PID and entity type only, not LastUpdated, so this can return true while
        /// GetContent still returns an empty array for an item whose LastUpdated has changed.
        /// </summary>
        public bool IsCached(ObvoRio.ViewModels.IContent vm)
        {

            using (ObvoRio.BackingStore.ContentCacheDB db = new ObvoRio.BackingStore.ContentCacheDB())
            {
                return db.ContentList
                          .Any(c => c.PID == vm.PID
                                    && c.EntityType == (int)vm.Entity);
            }
        }


        /// <summary>
        /// Returns an empty array and false unless a row matches PID, entity type and the exact
        /// LastUpdated value, so a cached copy older than the caller's version counts as absent.
        /// </summary>
        public async Task<(byte[] data, bool encrypted)> GetContent(
            ObvoRio.ViewModels.IContent vm,
            StreamFormat format = StreamFormat.PDF)
        {
            Exception exp = null;
            var result = new { data = new byte[0], encrypted = false };

            using (ObvoRio.BackingStore.ContentCacheDB db = new ObvoRio.BackingStore.ContentCacheDB())
            {
                try
                {

                    // SingleOrDefault throws if more than one row matches; that exception is held
                    // in exp and rethrown only after the context is disposed.
                    var meta = db.ContentList
                                .Include(i => i.Content)
                                    .Where(
                                        c =>
                                            c.PID == vm.PID
                                            && c.EntityType == (int)vm.Entity
                                            && c.LastUpdated == vm.LastUpdated)
                                    .SingleOrDefault();

                    if (meta != null)
                        result = new { data = meta.Content.First().Data, encrypted = meta.IsEncrypted };
                }
                catch (Exception ex)
                {
                    exp = ex;
                }
                finally
                {
                    if (db != null)
                        await db.DisposeAsync().ConfigureAwait(false);
                }
            }

            // Rethrows any query failure to the caller once the database work has ended.
            if (exp != null)
                throw exp;

            return (data: result.data, encrypted: result.encrypted);
        }

        public async Task StoreContent(IContent contentVM, byte[] data, bool encrypted = true)
        {
            Exception exp = null;
            using (ObvoRio.BackingStore.ContentCacheDB context = new ObvoRio.BackingStore.ContentCacheDB())
            {
                try
                {

                    // The lookup ignores LastUpdated, so each PID and entity type pair keeps a
                    // single row that later stores overwrite.
                    var meta = context.ContentList.Where(
                                            c => c.PID == contentVM.PID
                                            && c.EntityType == (int)contentVM.Entity).SingleOrDefault();

                    if (meta == null)
                    {
                        // A new row starts with one Content child holding the bytes, which is the
                        // shape GetContent reads with First.
                        meta = new ContentMeta
                        {
                            PID = contentVM.PID,
                            EntityType = (int)contentVM.Entity,
                            LastUpdated = contentVM.LastUpdated,

                            IsEncrypted = encrypted,
                            Content = new List<Content> { new Content { Data = data } }
                        };
                        context.Add(meta);
                    }
                    else
                    {
                        // For an existing row, the first content's bytes are replaced, and
                        // LastUpdated is updated through the content's Meta reference. IsEncrypted
                        // keeps its earlier value.
                        var content = meta.Content.First();
                        content.Meta.LastUpdated = contentVM.LastUpdated;
                        content.Data = data;
                    }

                    await context.SaveChangesAsync();

                }
                catch (Exception ex)
                {
                    exp = ex;
                }
                finally
                {
                    if (context != null)
                        await context.DisposeAsync().ConfigureAwait(false);
                }
            }

            if (exp != null)
                throw exp;
        }
        public async Task ClearEBookBuilds()
        {
            await using (ObvoRio.BackingStore.ContentCacheDB ctx = new ObvoRio.BackingStore.ContentCacheDB())
            {
                // RemoveAllEBooks opens and saves its own context, so the removal does not depend
                // on ctx.
                await RemoveAllEBooks();
                ctx.SaveChanges();
            }
        }

        public async Task<string> GetPassPhrase(string uid)
        {
            await using (ObvoRio.BackingStore.ContentCacheDB ctx = new ObvoRio.BackingStore.ContentCacheDB())
            {
                // Returns null when no build has this UID or when its stored passphrase is null,
                // which UpdateEBook stores for a blank passphrase.
                var build = ctx.Builds.SingleOrDefault(b => b.UID == uid);

                return build?.PassPhrase;
            }

        }
        /// <summary>
        /// Deletes the zip file of each build first; a failed delete is only logged. It then
        /// removes the build rows and the book row in one save, and does nothing if the book is not
        /// cached.
        /// </summary>
        public async Task RemoveEBook(EBookViewModel vm)
        {
            await using (ObvoRio.BackingStore.ContentCacheDB ctx = new ObvoRio.BackingStore.ContentCacheDB())
            {
                var dbItem = ctx.EBooks
                                .Include(e => e.Builds)
                                .SingleOrDefault(e => e.PID == vm.Model.Detail.ID);

                if (dbItem != null)
                {
                    foreach (var bItem in dbItem.Builds)
                    {
                        var path = pathProvider.GetCloudbookPath(bItem.UID);
                        DeleteCloudbook(path);
                    }

                    dbItem.Builds.Clear();

                    ctx.Remove(dbItem);
                    
                    await ctx.SaveChangesAsync();
                }
            }
        }
        public async Task UpdateEBook(EBookViewModel vm, string uid, byte[] data = null, bool clearContent = false)
        {
            await using (ObvoRio.BackingStore.ContentCacheDB ctx = new ObvoRio.BackingStore.ContentCacheDB())
            {
                var path = pathProvider.GetCloudbookPath(uid);
                var dbItem = ctx.EBooks
                                .Include(e => e.Builds)
                                .SingleOrDefault(e => e.PID == vm.Model.Detail.ID);
                // ModelJson is written only when the book row is created, while Code and Edition
                // below are refreshed on every call.
                if (dbItem == null)
                {
                    dbItem = new ObvoRio.BackingStore.TblEBook
                    {
                        PID = vm.Model.Detail.ID.Value,
                        Builds = new List<TblEBookBuild>(),
                        ModelJson = JsonConvert.SerializeObject(vm.Model)
                    };
                    ctx.EBooks.Add(dbItem);
                }

                dbItem.Code = vm.Model.Detail.ItemCode;
                dbItem.Edition = vm.Model.Detail.FGEdition;

                // Single throws unless the view model holds exactly one build with this UID.
                var blItem = vm.Model.Builds.Single(b => b.UID == uid);
                // An existing build row with this UID is removed and replaced by a new one, so its
                // stored fields always mirror the current model build.
                var dbBuld = dbItem.Builds.SingleOrDefault(b => b.UID == uid);
                if (dbBuld != null)
                    ctx.Builds.Remove(dbBuld);

                dbBuld = new ObvoRio.BackingStore.TblEBookBuild()
                {
                    UID = uid,
                    BuildNumber = blItem.BuildNumber,
                    Format = EBookFormat.AYR,
                    AccessStart = blItem.AccessStart.GetValueOrDefault(),
                    AccessEnd = blItem.AccessEnd.GetValueOrDefault(),
                    PassPhrase = blItem.PassPhrase,
                };
                dbItem.Builds.Add(dbBuld);

                // A blank or whitespace passphrase is stored as null.
                dbBuld.PassPhrase = string.IsNullOrWhiteSpace(blItem.PassPhrase) ? null : blItem.PassPhrase;

                // With null data the file on disk is left untouched. With clearContent the file is
                // deleted. Otherwise the bytes go to the zip file and the database keeps only an
                // empty placeholder.
                if (data != null)
                {
                    if (clearContent)
                    {
                        dbBuld.Content = null;
                        File.Delete(path);
                    }
                    else
                    {
                        if (dbBuld.Content == null)
                            dbBuld.Content = new TblEBookContent();
                        dbBuld.Content.Data = new byte[0];

                        // The zip password is the hash of the UID, the same value GetContent(uid)
                        // uses to open it.
                        WriteCloudbook(path, data, Utilities.Security.ComputeHashString(uid));
                    }
                }
                await ctx.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Returns false when the book is not cached. Otherwise it returns true only if every
        /// stored build is older than the latest, for example stored builds 3 and 5 with latest 5
        /// give false, while a single stored build 3 with latest 4 gives true.
        /// </summary>
        public bool NeedsUpdate(EBookViewModel vm)
        {
            using (ObvoRio.BackingStore.ContentCacheDB ctx = new ObvoRio.BackingStore.ContentCacheDB())
            {
                var dbItem = ctx.EBooks.Include(e => e.Builds)
                                       .SingleOrDefault(e => e.PID == vm.Model.Detail.ID);

                if (dbItem != null)
                {
                    return dbItem.Builds.All(b => b.BuildNumber < vm.Model.LatestBuild.BuildNumber);
                }
                return false;
            }
        }
        /// <summary>
        /// True when any book row exists for this PID, whether or not its build files are on disk.
        /// </summary>
        public bool IsDownloaded(long ID)
        {
            using (ObvoRio.BackingStore.ContentCacheDB ctx = new ObvoRio.BackingStore.ContentCacheDB())
            {
                return ctx.EBooks.Any(e => e.PID == ID);
            }
        }
        /// <summary>
        /// Checks build rows by UID rather than book rows by PID.
        /// </summary>
        public bool IsDownloaded(string UID)
        {
            using (ObvoRio.BackingStore.ContentCacheDB ctx = new ObvoRio.BackingStore.ContentCacheDB())
            {
                return ctx.Builds.Any(e => e.UID == UID);
            }
        }

        public async Task<IList<EBookViewModel>> GetDownloadedBooks()
        {
            return await ContentCacheDB.GetDownloadedBooks();
        }

        /// <summary>
        /// The disk file is preferred. When it is missing but the database still holds content,
        /// those bytes are written to the zip and replaced by an empty array in the database, so
        /// later calls read from disk.
        /// </summary>
        public async Task<byte[]> GetContent(string uid)
        {
            await using (ObvoRio.BackingStore.ContentCacheDB ctx = new ObvoRio.BackingStore.ContentCacheDB())
            {
                var path = pathProvider.GetCloudbookPath(uid);
                var build = ctx.Builds
                                .Include(b => b.Content)
                                .SingleOrDefault(e => e.UID == uid);

                // Stays empty when no build has this UID or when there is neither a file nor
                // database content.
                byte[] stream = new byte[0];

                if (build != null)
                {
                    if (File.Exists(path))
                    {
                        stream = ReadCloudbook(path, Utilities.Security.ComputeHashString(uid));
                    }
                    else if (build.Content != null)
                    {
                        stream = build.Content.Data;
                        WriteCloudbook(path, stream, Utilities.Security.ComputeHashString(uid));
                        build.Content.Data = new byte[0];
                        await ctx.SaveChangesAsync();
                    }
                }
                return stream;
            }
        }

        /// <summary>
        /// Each build's file is deleted before its book row is removed, and all removals are saved
        /// together in one call.
        /// </summary>
        public async Task RemoveAllEBooks()
        {
            await using (ObvoRio.BackingStore.ContentCacheDB ctx = new ObvoRio.BackingStore.ContentCacheDB())
            {
                var books = ctx.EBooks.Include(e => e.Builds)
                                        .ToList();

                foreach (var ebook in books)
                {
                    foreach (var bItem in ebook.Builds)
                    {
                        var path = pathProvider.GetCloudbookPath(bItem.UID);
                        DeleteCloudbook(path);
                    }

                    ebook.Builds.Clear();

                    ctx.Remove(ebook);
                }

                await ctx.SaveChangesAsync();
            }

        }
        public async Task ClearCache() { }

        /// <summary>
        /// Reads only the first zip entry and returns its decrypted, decompressed bytes. The
        /// password must match the one WriteCloudbook used.
        /// </summary>
        public static byte[] ReadCloudbook(string name, string passphrase)
        {
            using (MemoryStream stream = new MemoryStream())
            using (Stream zipStream = File.OpenRead(name))
            using (ZipInputStream inStream = new ZipInputStream(zipStream))
            {
                inStream.GetNextEntry();
                inStream.Password = passphrase;
                inStream.CopyTo(stream);
                stream.Seek(0, System.IO.SeekOrigin.Begin);

                return stream.ToArray();
            }
        }
        /// <summary>
        /// Errors are logged and swallowed, so callers go on to remove database rows even when a
        /// file cannot be deleted.
        /// </summary>
        private void DeleteCloudbook(string name)
        {
            try { System.IO.File.Delete(name); }
            catch (Exception exp)
            {
                logger.Error(exp, exp.Message);
            }
        }

        /// <summary>
        /// FileMode.Create overwrites any existing file. The archive holds one entry named with the
        /// full path, at compression level 9, and disposing the zip stream finishes the archive and
        /// closes the file.
        /// </summary>
        public static void WriteCloudbook(string name, byte[] bytes, string passphrase)
        {
            using (FileStream outStream = new FileStream(name, FileMode.Create))
            using (var inStream = new MemoryStream(bytes))
            using (var zipStream = new ZipOutputStream(outStream))
            {
                zipStream.SetLevel(9);
                zipStream.Password = passphrase;
                zipStream.PutNextEntry(new ZipEntry(name));
                inStream.CopyTo(zipStream);
            }
        }
        /// <summary>
        /// Returns the UID of the stored build with the highest BuildNumber for this book, or null
        /// when none is stored.
        /// </summary>
        public string GetUID(EBookViewModel vm)
        {
            using (ObvoRio.BackingStore.ContentCacheDB ctx = new ObvoRio.BackingStore.ContentCacheDB())
            {
                var dbItem = ctx.Builds.Where(b => b.Meta.PID == vm.Model.Detail.ID)
                                       .OrderByDescending(b => b.BuildNumber)
                                       .FirstOrDefault();
                return dbItem?.UID;
            }
        }

    }


}
