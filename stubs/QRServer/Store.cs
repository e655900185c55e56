// Replacement for the maker's backend (its REST API can't be had): the server's state, kept in
// memory and seeded at start from seed.json. Users, sessions, reset codes, OTPs, addresses,
// orders, download requests and Ask Taltevo queries live here; the content comes from the seed.
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Reflection;
using System.Security.Cryptography;
using CalroVex.Models;
using Newtonsoft.Json;
using OMTypes;
using QRTypes;
using Taltevo.CommonTypes;
using Taltevo.CommonTypes.DataTypes;
using Taltevo.CommonTypes.Types;

namespace QRServer;

/// <summary>A failed call: answered with this status and {"Message": ...}.</summary>
public class ApiException(int status, string message) : Exception(message)
{
    public int Status { get; } = status;
}

/// <summary>The shape of seed.json: lists of the app's own data types.</summary>
public class Seed
{
    public List<SubjectInfo> Subjects { get; set; } = new();
    public List<OMInfo> OMs { get; set; } = new();
    public List<CaseLawItemDetail> CaseLaws { get; set; } = new();
    public List<ForumItemDetail> Forums { get; set; } = new();
    public List<RuleInfo> Rules { get; set; } = new();
    public List<AnnouncementDetailInfo> Announcements { get; set; } = new();
    public List<MCQInfoMini> MCQs { get; set; } = new();
    public List<ItemInfoSlim> Books { get; set; } = new();
    public List<EBook> EBooks { get; set; } = new();
    public Dictionary<string, long> EBookAccessKeys { get; set; } = new();
    public List<FillableForm> Forms { get; set; } = new();
    public List<DownloadLink> FreeDownloads { get; set; } = new();
    public List<AppSchemeInfo> Plans { get; set; } = new();
    public Dictionary<string, PlanCode> PlanCodes { get; set; } = new();
    public List<CGHSLocation> CGHSLocations { get; set; } = new();
    public List<CGHSInfo> Hospitals { get; set; } = new();
    public List<CouponInfo> Coupons { get; set; } = new();
    public CouponInfo HologramCoupon { get; set; }
    public List<string> Holograms { get; set; } = new();
    public List<DispatchCharge> Dispatch { get; set; } = new();
    public ConfigurationInfo Config { get; set; }
    public MellelixAppInfo AppInfo { get; set; }
    public Dictionary<string, string> Pages { get; set; } = new();
}

public class PlanCode
{
    public short SchemeType { get; set; }
    public int Days { get; set; }
}

public class DispatchCharge
{
    public DispatchMode Mode { get; set; }
    public decimal Base { get; set; }
    public decimal PerItem { get; set; }
}

public class User
{
    public string Email, Name, Title, Salt, PasswordHash, CustomerCode, Mobile;
    public bool MobileVerified, AcceptedFreeTerms;
    public UserDetail Detail;
    public AppSubscription Subscription;
    public List<DeviceInfo> Devices = new();
    public List<string> Consumables = new();
    public List<CouponInfo> Coupons = new();
    public HashSet<string> UsedPlanCodes = new();
    public HashSet<long> EBookAccess = new();
    public string GcmToken, ResetCode, PendingMobile, PendingOtp;
    public long PassID;            // with UserPass, the key of the content sent to this user
    public string UserPass;        // base64 of the secret text
    public DateTime ResetExpiry, OtpExpiry;
    public int HologramAttempts, CodeFailures;
}

public class Store
{
    public readonly object Lock = new();
    public Seed Seed { get; }
    public readonly Dictionary<string, User> Users = new(StringComparer.OrdinalIgnoreCase);
    public readonly Dictionary<string, string> Sessions = new();          // token -> email
    public readonly Dictionary<string, (string Email, DateTime Expiry)> FileTokens = new(); // short-lived content/file links
    public readonly List<AddressInfo> Addresses = new();
    public readonly List<OrderInfo> Orders = new();
    public readonly List<AppDownloadRequest> Downloads = new();
    public readonly List<ClarificationInfo> Clarifications = new();
    public readonly Dictionary<string, ClarificationContent> ClarificationContents = new();
    public readonly Dictionary<string, string> UsedHolograms = new(StringComparer.OrdinalIgnoreCase); // cert -> email
    public readonly List<(long ItemID, string Email)> StockAlarms = new();
    public readonly List<AppFeatrureAccessRequest> FeatureLog = new();
    long _nextId = 100000;

    public Store(string seedPath)
    {
        var settings = new JsonSerializerSettings { MissingMemberHandling = MissingMemberHandling.Error };
        Seed = JsonConvert.DeserializeObject<Seed>(File.ReadAllText(seedPath), settings);
    }

    public long NextId() => ++_nextId;

    // ---- passwords, tokens, codes ----

    public static (string Salt, string Hash) HashPassword(string password, string salt = null)
    {
        var saltBytes = salt == null ? RandomNumberGenerator.GetBytes(16) : Convert.FromBase64String(salt);
        var hash = Rfc2898DeriveBytes.Pbkdf2(password, saltBytes, 100_000, HashAlgorithmName.SHA256, 32);
        return (Convert.ToBase64String(saltBytes), Convert.ToBase64String(hash));
    }

    public static bool CheckPassword(User u, string password)
    {
        var (_, hash) = HashPassword(password ?? "", u.Salt);
        return CryptographicOperations.FixedTimeEquals(Convert.FromBase64String(hash), Convert.FromBase64String(u.PasswordHash));
    }

    public static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant();

    public static string NewCode(int digits) => RandomNumberGenerator.GetInt32((int)Math.Pow(10, digits - 1), (int)Math.Pow(10, digits)).ToString();

    public string FileToken(User u)
    {
        var t = NewToken()[..24];
        FileTokens[t] = (u.Email, DateTime.UtcNow.AddHours(1));
        return t;
    }

    /// <summary>The user a short-lived link was made for, or null when the link is unknown or old.</summary>
    public User FileTokenUser(string t) =>
        t != null && FileTokens.TryGetValue(t, out var v) && v.Expiry > DateTime.UtcNow ? Users.GetValueOrDefault(v.Email) : null;

    // ---- users and sessions ----

    public User UserByToken(string token, string email)
    {
        if (string.IsNullOrEmpty(token) || !Sessions.TryGetValue(token, out var owner)) return null;
        if (!string.IsNullOrEmpty(email) && !string.Equals(email, owner, StringComparison.OrdinalIgnoreCase)) return null;
        return Users.GetValueOrDefault(owner);
    }

    public AppSchemeInfo Plan(short schemeType) => Seed.Plans.FirstOrDefault(p => p.GetSchemeType() == schemeType);

    public AppSubscription NewSubscription(short schemeType, int? days = null)
    {
        var plan = Plan(schemeType) ?? throw new ApiException(404, "Unknown subscription plan");
        var sub = Clone<AppSubscription>(plan);
        sub.StartDate = DateTime.UtcNow;
        sub.EndUTC = DateTime.UtcNow.AddDays(days ?? plan.ValidityDays);
        return sub;
    }

    public UserAccount Account(User u) => new()
    {
        UserEmail = u.Email, Name = u.Name, CustomerCode = u.CustomerCode,
        Mobile = u.Mobile, MobileVerified = u.MobileVerified, CustomerDetail = u.Detail
    };

    public IList<SubjectwiseCount> SubjectwiseCounts()
    {
        var rules = LatestRules().ToList();
        return Seed.Subjects.Select(s =>
        {
            var mine = rules.Where(r => r.SubjectID == s.ID).ToList();
            int Of(RuleType t) => mine.Count(r => r.RuleType == t);
            return new SubjectwiseCount
            {
                SubjectID = s.ID,
                TotalLatestOMCount = Seed.OMs.Count(o => o.SubjectID == s.ID && !o.IsDeleted),
                TotalLatestCLCount = Seed.CaseLaws.Count(c => c.SubjectID == s.ID && !c.IsDeleted),
                TotalLatestRFCount = Seed.Forums.Count(f => f.SubjectID == s.ID && !f.IsDeleted),
                TotalValidRuleCount = mine.Count(r => !IsAct(r)),
                TotalValidActCount = mine.Count(IsAct),
                TotalScheduleCount = Of(RuleType.Schedules),
                TotalFormsCount = Of(RuleType.Forms),
                TotalTablesCount = Of(RuleType.Table),
                TotalIllustrationCount = Of(RuleType.Illustration),
                TotalAppendixCount = Of(RuleType.Appendix),
                TotalAnnexureCount = Of(RuleType.Annexure),
            };
        }).ToList();
    }

    /// <summary>OMs issued in the last 30 days of the newest one: the "new" list of a session.</summary>
    public IList<OMInfo> NewOMs()
    {
        var newest = Seed.OMs.Max(o => o.OM?.Dated ?? DateTime.MinValue);
        return Seed.OMs.Where(o => o.OM != null && o.OM.Dated >= newest.AddDays(-30)).Select(Slim).ToList();
    }

    // ---- content ----

    public static bool IsAct(RuleInfo r) => RuleTypeCode(r.RuleType) is "ACT" or "ACTRULE" or "ACTDONE" or "ACTUPD" or "ACT1956";

    static readonly Dictionary<int, string> RuleCodes = typeof(RuleType).GetFields(BindingFlags.Public | BindingFlags.Static)
        .Select(f => (Value: (int)f.GetValue(null), Desc: f.GetCustomAttribute<DescriptionAttribute>()?.Description))
        .Where(x => x.Desc != null).GroupBy(x => x.Value).ToDictionary(g => g.Key, g => g.First().Desc);

    /// <summary>The description string of a rule type ("R", "S", "ACT", ...), as the client sends it.</summary>
    public static string RuleTypeCode(RuleType t) => RuleCodes.GetValueOrDefault((int)t, ((char)(int)t).ToString());

    public IEnumerable<RuleInfo> LatestRules() => Seed.Rules.Where(r => !r.IsDeleted)
        .GroupBy(r => r.RuleKey).Select(g => g.OrderByDescending(r => r.Version).First());

    public static string OMKey(OMInfo o) => o.OM == null ? null : o.OM.Key;

    /// <summary>The key by which readers' forum queries refer to an item.</summary>
    public string ReferenceKey(EntityType e, long pid) => e switch
    {
        EntityType.OM => OMKey(Seed.OMs.FirstOrDefault(o => o.PID == pid) ?? new OMInfo()),
        EntityType.CaseLaw => Seed.CaseLaws.FirstOrDefault(c => c.PID == pid)?.CitationKey,
        EntityType.Rule => Seed.Rules.FirstOrDefault(r => r.PID == pid)?.RuleKey,
        _ => null
    };

    public IEnumerable<ForumItemDetail> RelatedForums(EntityType e, long pid)
    {
        var key = ReferenceKey(e, pid);
        return key == null ? Enumerable.Empty<ForumItemDetail>()
            : Seed.Forums.Where(f => f.ReferenceKeys?.Any(r => r.Key == key) == true).Select(Slim);
    }

    /// <summary>The item of an entity type: its title, subject and HTML content.</summary>
    public (string Title, long? SubjectID, string Html)? Item(EntityType e, long pid)
    {
        switch (e)
        {
            case EntityType.OM: var o = Seed.OMs.FirstOrDefault(x => x.PID == pid); return o == null ? null : (o.Title, o.SubjectID, o.Content);
            case EntityType.CaseLaw: var c = Seed.CaseLaws.FirstOrDefault(x => x.PID == pid); return c == null ? null : (c.Title, c.SubjectID, c.Content);
            case EntityType.ReadersForum: var f = Seed.Forums.FirstOrDefault(x => x.PID == pid); return f == null ? null : (f.Title, f.SubjectID, f.Content);
            case EntityType.Rule: case EntityType.Act: var r = Seed.Rules.FirstOrDefault(x => x.PID == pid); return r == null ? null : (r.Title, r.SubjectID, r.Content);
            case EntityType.Announcement: var a = Seed.Announcements.FirstOrDefault(x => x.PID == pid); return a == null ? null : (a.Title, null, a.Content);
            default: return null;
        }
    }

    // Lists carry no content: the client asks GetContentUrl for it.
    public static OMInfo Slim(OMInfo o) { var x = Clone<OMInfo>(o); x.Content = null; return x; }
    public static CaseLawItemDetail Slim(CaseLawItemDetail o) { var x = Clone<CaseLawItemDetail>(o); x.Content = null; return x; }
    public static ForumItemDetail Slim(ForumItemDetail o) { var x = Clone<ForumItemDetail>(o); x.Content = null; return x; }
    public static RuleInfo Slim(RuleInfo o) { var x = Clone<RuleInfo>(o); x.Content = null; return x; }

    public static T Clone<T>(object o) => JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(o));

    /// <summary>The plan's access to an entity of a subject, with per-subject overrides and purchased access.</summary>
    public FeatureAccessDetail Access(User u, EntityType e, long? subjectID, bool isAct)
    {
        var ac = u.Subscription?.AccessControl;
        var f = e switch
        {
            EntityType.OM or EntityType.GSR => ac?.OMAccess,
            EntityType.CaseLaw => ac?.CLAccess,
            EntityType.ReadersForum => ac?.RFAccess,
            EntityType.Rule or EntityType.Act => isAct ? ac?.ActsAccess : ac?.RuleAccess,
            EntityType.MCQ => ac?.MCQAccess,
            EntityType.Cloudbooks => ac?.CloudbooksAccess,
            EntityType.Clarification => ac?.AskTaltevoAccess,
            _ => new FeatureAccessDetail { IsEnabled = true }
        };
        var sub = f?.Subjects?.FirstOrDefault(s => s.ID == subjectID)?.Access;
        return sub ?? f;
    }

    /// <summary>Whether the user bought access to a subject (its IAP "Access" product).</summary>
    public bool BoughtSubjectAccess(User u, long? subjectID)
    {
        var s = Seed.Subjects.FirstOrDefault(x => x.ID == subjectID);
        return s?.IAP != null && u.Consumables.Any(c => s.IAP.Contains("\"" + c + "\""));
    }
}
