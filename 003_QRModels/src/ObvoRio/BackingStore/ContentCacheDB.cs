/*
 * Keeps the app's local SQLite cache through Entity Framework Core: content rows with their
 * bookmark flag and cached JSON, and downloaded e-books with their builds and content. Initialize
 * must run first, because it sets the static file path that OnConfiguring reads for every context;
 * it also creates the folder and, through EnsureCreated, the schema of a new database. Each static
 * helper opens its own short-lived context and disposes it before returning, so no tracked entity
 * outlives a call. A content item is found by its PID together with its entity type, stored as an
 * int.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using ObvoRio.ViewModels;
using QRModels.ViewModels;
using Taltevo.CommonTypes;

namespace ObvoRio.BackingStore
{
    /// <summary>
    /// The app's local SQLite store: cached content and bookmarks (ContentList), and downloaded
    /// e-books with their builds. The file lives in the app's storage folder.
    /// </summary>
    public class ContentCacheDB : DbContext
    {
        /// <summary>
        /// Shared by every context instance and set only by Initialize, so a context made before
        /// Initialize runs has no file path to open.
        /// </summary>
        static string _dbPath;

        public DbSet<ContentMeta> ContentList { get; set; }
        public DbSet<TblEBook> EBooks { get; set; }
        public DbSet<TblEBookBuild> Builds { get; set; }

        /// <summary>
        /// A null appName falls back to "qr", giving qr_cache.db3 inside the storage path that the
        /// provider returns.
        /// </summary>
        public static void Initialize(string appName, IPathProvider pathProvider)
        {
            _dbPath = pathProvider.GetAppStoragePath((appName ?? "qr") + "_cache.db3");
            Directory.CreateDirectory(Path.GetDirectoryName(_dbPath));
            // EnsureCreated builds the tables only when the database does not exist yet; an
            // existing file is left as it is, so a later change to the model does not alter its
            // schema.
            using (var db = new ContentCacheDB())
                db.Database.EnsureCreated();
        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            optionsBuilder.UseSqlite($"Data Source={_dbPath}");
        }

        /// <summary>
        /// AsNoTracking makes this read-only, so edits to the returned row are not saved; the
        /// result is null when no row has this PID and entity type.
        /// </summary>
        public static ContentMeta GetContentMeta(long pid, OMTypes.EntityType eType)
        {
            using (var db = new ContentCacheDB())
                return db.ContentList.AsNoTracking().FirstOrDefault(c => c.PID == pid && c.EntityType == (int)eType);
        }

        /// <summary>
        /// A first bookmark adds the row with the content's LastUpdated, while a repeat only
        /// refreshes the flag and the cached JSON; the result is true whenever the save does not
        /// throw.
        /// </summary>
        public static async Task<bool> Bookmark(IContent content)
        {
            using (var db = new ContentCacheDB())
            {
                var meta = db.ContentList.FirstOrDefault(c => c.PID == content.PID && c.EntityType == (int)content.Entity);
                if (meta == null)
                {
                    meta = new ContentMeta { PID = content.PID, EntityType = (int)content.Entity, LastUpdated = content.LastUpdated };
                    db.ContentList.Add(meta);
                }
                meta.IsBookmarked = true;
                meta.MetaInfoJson = content.GetJson();
                await db.SaveChangesAsync();
                return true;
            }
        }

        /// <summary>
        /// The row and its cached data stay and only the flag is cleared; when there is no row or
        /// it is not bookmarked, nothing is saved and the result is false.
        /// </summary>
        public static async Task<bool> Unbookmark(IContent content)
        {
            using (var db = new ContentCacheDB())
            {
                var meta = db.ContentList.FirstOrDefault(c => c.PID == content.PID && c.EntityType == (int)content.Entity);
                if (meta == null || !meta.IsBookmarked) return false;
                meta.IsBookmarked = false;
                await db.SaveChangesAsync();
                return true;
            }
        }

        public static async Task<IList<ContentMeta>> GetBookmarked()
        {
            using (var db = new ContentCacheDB())
                return await db.ContentList.AsNoTracking().Where(c => c.IsBookmarked).ToListAsync();
        }

        /// <summary>
        /// Each view model is rebuilt from the EBook JSON kept in ModelJson; builds and their
        /// content are not loaded here.
        /// </summary>
        public static async Task<IList<EBookViewModel>> GetDownloadedBooks()
        {
            using (var db = new ContentCacheDB())
            {
                var books = await db.EBooks.AsNoTracking().ToListAsync();
                return books.Select(b => new EBookViewModel(JsonConvert.DeserializeObject<EBook>(b.ModelJson))).ToList();
            }
        }
    }

    /// <summary>A content item known to the device: its cached data and whether it is bookmarked.</summary>
    public class ContentMeta
    {
        /// <summary>
        /// ID is the key by Entity Framework convention, while PID with EntityType (the int value
        /// of OMTypes.EntityType) is what the helpers look rows up by.
        /// </summary>
        public long ID { get; set; }
        public long PID { get; set; }
        public int EntityType { get; set; }
        public DateTime LastUpdated { get; set; }
        public bool IsEncrypted { get; set; }
        public bool IsBookmarked { get; set; }
        public string MetaInfoJson { get; set; }
        /// <summary>
        /// Content has no DbSet of its own and enters the model through this collection; Entity
        /// Framework's naming convention takes Content.MetaID as the key behind its Meta
        /// navigation.
        /// </summary>
        public List<Content> Content { get; set; } = new List<Content>();
    }

    public class Content
    {
        public long ID { get; set; }
        public byte[] Data { get; set; }
        public long MetaID { get; set; }
        public ContentMeta Meta { get; set; }
    }

    public class TblEBook
    {
        public long ID { get; set; }
        public long PID { get; set; }
        public string Code { get; set; }
        public string Edition { get; set; }
        public string ModelJson { get; set; }
        public List<TblEBookBuild> Builds { get; set; } = new List<TblEBookBuild>();
    }

    public class TblEBookBuild
    {
        public long ID { get; set; }
        public string UID { get; set; }
        public long BuildNumber { get; set; }
        public EBookFormat Format { get; set; }
        public DateTime AccessStart { get; set; }
        public DateTime AccessEnd { get; set; }
        public string PassPhrase { get; set; }
        /// <summary>
        /// By the same convention, MetaID links a build to its owning TblEBook through the Meta
        /// navigation.
        /// </summary>
        public long MetaID { get; set; }
        public TblEBook Meta { get; set; }
        public TblEBookContent Content { get; set; }
    }

    public class TblEBookContent
    {
        public long ID { get; set; }
        public byte[] Data { get; set; }
        public long BuildID { get; set; }
    }
}
