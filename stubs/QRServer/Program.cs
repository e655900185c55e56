// Replacement for the maker's backend (its REST API can't be had): an ASP.NET Core minimal API on
// 127.0.0.1 serving every call the app's services make, at the paths they build, with the JSON
// shapes their Newtonsoft client reads. State is in memory (Store.cs), seeded from seed.json.
// Start: dotnet run --project stubs/QRServer -- --urls http://127.0.0.1:5080
using System.Text.RegularExpressions;
using CalroVex.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ObvoRio.Services;
using OMTypes;
using QRModels.Services;
using QRServer;
using QRTypes;
using Taltevo.CommonTypes;
using Taltevo.CommonTypes.DataTypes;
using Types;
using GIDInfo = Taltevo.CommonTypes.GIDInfo;

var builder = WebApplication.CreateBuilder(args);
var urls = builder.Configuration["urls"] ?? "http://127.0.0.1:5080";
foreach (var url in urls.Split(';', StringSplitOptions.RemoveEmptyEntries))
    if (new Uri(url.Replace("*", "any").Replace("+", "any")).Host != "127.0.0.1")
        throw new InvalidOperationException($"The server listens on 127.0.0.1 only, not on {url}");
builder.WebHost.UseUrls(urls);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var app = builder.Build();

var seedPath = new[] { Path.Combine(AppContext.BaseDirectory, "seed.json"), Path.Combine(app.Environment.ContentRootPath, "seed.json") }.First(File.Exists);
var store = new Store(seedPath);
var seed = store.Seed;
var index = new KeywordIndex(store);

// ---------------------------------------------------------------- plumbing

app.Use(async (ctx, next) =>
{
    try { await next(ctx); }
    catch (Exception e)
    {
        var (status, message) = e is ApiException a ? (a.Status, a.Message) : e is JsonException ? (400, "Invalid request: " + e.Message) : (500, e.Message);
        if (status == 500) Console.WriteLine(e);
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = "application/json";
        await ctx.Response.WriteAsync(JsonConvert.SerializeObject(new { Message = message }));
    }
});

// Runs a handler under the store's lock and writes its result as the client reads it (Newtonsoft, default settings).
IResult Reply(Func<object> handler)
{
    lock (store.Lock)
        return handler() switch
        {
            IResult r => r,
            null => Results.Ok(),
            var result => Results.Text(JsonConvert.SerializeObject(result), "application/json")
        };
}

void Get(string path, Func<HttpContext, object> handler) => app.MapGet(path, (HttpContext c) => Reply(() => handler(c)));

void Post<T>(string path, Func<HttpContext, T, object> handler) => app.MapPost(path, async (HttpContext c) =>
{
    var text = await new StreamReader(c.Request.Body).ReadToEndAsync();
    var body = JsonConvert.DeserializeObject<T>(text);
    if (body == null) throw new ApiException(400, "The request has no body");
    return Reply(() => handler(c, body));
});

static ApiException Fail(int status, string message) => new(status, message);

string Q(HttpContext c, string name, bool required = true)
{
    var v = c.Request.Query[name].FirstOrDefault();
    if (required && string.IsNullOrWhiteSpace(v)) throw Fail(400, $"Missing argument '{name}'");
    return v;
}
long QL(HttpContext c, string name) => long.TryParse(Q(c, name), out var v) ? v : throw Fail(400, $"Argument '{name}' must be a number");
bool QB(HttpContext c, string name) => bool.TryParse(Q(c, name, false), out var v) && v;

User OptUser(HttpContext c) => store.UserByToken(c.Request.Headers["X-Auth-Token"], c.Request.Headers["X-User-Email"]);
User Auth(HttpContext c) => OptUser(c) ?? throw Fail(401, "Session expired. Please log in again");
string Base(HttpContext c) => $"{c.Request.Scheme}://{c.Request.Host}";

void Own(User u, string customerCode)
{
    if (!string.Equals(u.CustomerCode, customerCode, StringComparison.OrdinalIgnoreCase))
        throw Fail(403, "This account does not belong to you");
}

static void CheckPassword(string password, string confirm)
{
    if (string.IsNullOrEmpty(password) || password.Length < 6) throw Fail(400, "The password must have at least 6 characters");
    if (confirm != null && password != confirm) throw Fail(400, "The passwords do not match");
}

SubjectInfo Subject(string nameOrAbbr) => seed.Subjects.FirstOrDefault(s =>
    string.Equals(s.Name, nameOrAbbr, StringComparison.OrdinalIgnoreCase) || string.Equals(s.Abbr, nameOrAbbr, StringComparison.OrdinalIgnoreCase));

bool SubjectIs(long? id, long? wantedID, string wantedName) =>
    (wantedID == null || id == wantedID) && (string.IsNullOrWhiteSpace(wantedName) || Subject(wantedName)?.ID == id);

// ---------------------------------------------------------------- account: /api/enews/account/

const string Account = "/api/enews/account/";

DeviceInfo RegisterDevice(User u, DeviceInfo d, HttpContext c)
{
    d ??= new DeviceInfo { UUID = c.Request.Headers["X-Device-ID"] };
    if (string.IsNullOrEmpty(d.UUID)) d.UUID = c.Request.Headers["X-Device-ID"];
    var known = u.Devices.FirstOrDefault(x => string.Equals(x.UUID, d.UUID, StringComparison.OrdinalIgnoreCase));
    if (known != null) u.Devices.Remove(known);
    d.IsNewDevice = known == null;
    d.IsActive = true;
    d.UpdatedUTC = DateTime.UtcNow;
    u.Devices.Add(d);
    return d;
}

SessionData SessionData(User u, DeviceInfo device)
{
    u.Detail.MobileNumber = u.Mobile;
    u.Detail.MobileNumberIsVerified = u.MobileVerified;
    return new SessionData
    {
        Subscription = u.Subscription, SubjectwiseCount = store.SubjectwiseCounts(), NewOMList = store.NewOMs(),
        Consumables = u.Consumables.ToArray(), Licences = new List<LicenceInfo>(), UserDetail = u.Detail, DeviceInfo = device
    };
}

Post<LoginInfoModel>(Account + "Validate", (c, b) =>
{
    if (string.IsNullOrWhiteSpace(b.UserEmail) || string.IsNullOrEmpty(b.Password)) throw Fail(400, "Please enter your email and password");
    if (!store.Users.TryGetValue(b.UserEmail.Trim(), out var u)) throw Fail(404, "This email is not registered. Please register first");
    if (!Store.CheckPassword(u, b.Password)) throw Fail(401, "Invalid email or password");
    var device = RegisterDevice(u, b.DeviceInfo, c);
    var token = Store.NewToken();
    store.Sessions[token] = u.Email;
    var data = SessionData(u, device);
    return new AppSessionInfoModel
    {
        Account = store.Account(u), Device = device, Subscription = u.Subscription,
        Session = new AppSession { AuthData = token, LoginTimeUTC = DateTime.UtcNow },
        Subjects = seed.Subjects, SubjectwiseCount = data.SubjectwiseCount, NewOMList = data.NewOMList,
        Consumables = data.Consumables, PassID = u.PassID, UserPass = u.UserPass
    };
});

Post<Registration>(Account + "Create", (c, b) =>
{
    var email = b.UserEmail?.Trim();
    if (string.IsNullOrEmpty(email) || !Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$")) throw Fail(400, "Please enter a valid email address");
    if (string.IsNullOrWhiteSpace(b.FullName)) throw Fail(400, "Please enter your name");
    CheckPassword(b.Password, b.ConfirmPassword);
    if (!b.AcceptedTermsAndConditions) throw Fail(400, "Please accept the terms and conditions");
    if (store.Users.ContainsKey(email)) throw Fail(409, "This email is already registered. Please log in, or reset your password");
    var (salt, hash) = Store.HashPassword(b.Password);
    var code = "SP" + store.NextId();
    var u = new User
    {
        Email = email, Name = b.FullName.Trim(), Title = b.Title, Salt = salt, PasswordHash = hash, CustomerCode = code,
        Detail = new UserDetail { CustomerCode = code, Name = b.FullName.Trim(), CustType = CustomerType.Customer, PreferredDispatchMode = DispatchMode.RegisteredPost },
        Subscription = store.NewSubscription((short)AppSchemeType.Trial),
        PassID = System.Security.Cryptography.RandomNumberGenerator.GetInt32(1000, 1_000_000),
        UserPass = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(Store.NewToken()[..16]))
    };
    if (b.DeviceInfo != null) RegisterDevice(u, b.DeviceInfo, c);
    store.Users[email] = u;
    // The customer record starts with an address holding the name; the app reads a default address.
    store.Addresses.Add(new AddressInfo { ID = store.NextId(), CustomerCode = code, Name = u.Name, IsDefault = true });
    Console.WriteLine($"[account] registered {email} as {code} on the {u.Subscription.AccessControl.PlanName} plan");
    return new SignupResult { Users = new List<UserAccount> { new UserAccount { UserEmail = email, Name = u.Name, CustomerCode = code } } };
});

Post<AppAuthInfo>(Account + "SessionValidate", (c, b) =>
{
    var u = store.UserByToken(b.Hash, b.UserEmail) ?? throw Fail(401, "Session expired. Please log in again");
    var device = u.Devices.FirstOrDefault(d => string.Equals(d.UUID, b.UUID, StringComparison.OrdinalIgnoreCase));
    if (device != null && !device.IsActive) throw Fail(403, "This device is not active for your account");
    if (device != null && b.AppVersion != null) device.AppVersion = b.AppVersion;
    return SessionData(u, device);
});

Post<ProductRegistrationInfo>(Account + "RegisterLicenceKey2", (c, b) => { Auth(c); throw Fail(400, "Invalid licence key"); });
Post<ProductRegistrationInfo>(Account + "ValidateLicenceKey", (c, b) => { Auth(c); throw Fail(400, "Invalid licence key"); });
Get(Account + "CreateFreeAppLicenceKey", c => { Auth(c); throw Fail(400, "Licences are not issued for this app"); });
Get(Account + "GetLicenceInfo", c => { Auth(c); return new List<LicenceInfo>(); });
Get(Account + "GetLicences", c => { Auth(c); return new List<LicenceInfo>(); });

Post<AppForgotPassword>(Account + "SendResetPasswordRequest", (c, b) =>
{
    if (string.IsNullOrWhiteSpace(b.UserEmail) || !store.Users.TryGetValue(b.UserEmail.Trim(), out var u)) throw Fail(404, "This email is not registered");
    u.ResetCode = Store.NewCode(6);
    u.ResetExpiry = DateTime.UtcNow.AddMinutes(30);
    u.CodeFailures = 0;
    Console.WriteLine($"[mail] to {u.Email}: your password reset code is {u.ResetCode} (valid 30 minutes)");
    return null;
});

Post<AppResetPassword>(Account + "ResetPassword", (c, b) =>
{
    if (string.IsNullOrWhiteSpace(b.UserEmail) || !store.Users.TryGetValue(b.UserEmail.Trim(), out var u)) throw Fail(404, "This email is not registered");
    if (u.ResetCode == null || u.ResetExpiry < DateTime.UtcNow || b.ResetCode?.Trim() != u.ResetCode)
    {
        if (u.ResetCode != null && ++u.CodeFailures >= 5) u.ResetCode = null;   // five wrong tries end the code
        throw Fail(400, "Invalid or expired reset code");
    }
    CheckPassword(b.Password, b.ConfirmPassword);
    (u.Salt, u.PasswordHash) = Store.HashPassword(b.Password);
    u.ResetCode = null;
    foreach (var t in store.Sessions.Where(s => s.Value == u.Email).Select(s => s.Key).ToList()) store.Sessions.Remove(t);
    Console.WriteLine($"[account] password reset for {u.Email}");
    return null;
});

Post<AppUpdatePassword>(Account + "ChangePassword", (c, b) =>
{
    var u = Auth(c);
    if (!string.IsNullOrEmpty(b.UserEmail) && !string.Equals(b.UserEmail.Trim(), u.Email, StringComparison.OrdinalIgnoreCase)) throw Fail(403, "You can change only your own password");
    if (!Store.CheckPassword(u, b.OldPassword)) throw Fail(400, "The current password is incorrect");
    CheckPassword(b.Password, b.ConfirmPassword);
    (u.Salt, u.PasswordHash) = Store.HashPassword(b.Password);
    string current = c.Request.Headers["X-Auth-Token"];
    foreach (var t in store.Sessions.Where(s => s.Value == u.Email && s.Key != current).Select(s => s.Key).ToList()) store.Sessions.Remove(t);
    return null;
});

Post<AppCertificateValidationRequest>(Account + "GenerateCouponCode", (c, b) =>
{
    var u = Auth(c);
    var cert = b.CertID?.Trim().ToUpperInvariant();
    u.HologramAttempts++;
    if (string.IsNullOrEmpty(cert) || !seed.Holograms.Contains(cert)) return new CertificateValidity(false, u.HologramAttempts);
    if (store.UsedHolograms.TryGetValue(cert, out var by))
        return by == u.Email ? new CertificateValidity(true, u.HologramAttempts) : new CertificateValidity(false, u.HologramAttempts, isSpurious: true);
    store.UsedHolograms[cert] = u.Email;
    var coupon = Store.Clone<CouponInfo>(seed.HologramCoupon);
    coupon.CouponCode = "HB" + Store.NewCode(6);
    coupon.ValidFrom = DateTime.UtcNow;
    coupon.ValidUntil = DateTime.UtcNow.AddDays(90);
    coupon.IsEnabled = true;
    u.Coupons.Add(coupon);
    Console.WriteLine($"[coupon] hologram {cert} validated for {u.Email}: coupon {coupon.CouponCode}");
    return new CertificateValidity(true, u.HologramAttempts);
});

Get(Account + "GetCoupons", c =>
{
    var u = Auth(c);
    if (!string.Equals(Q(c, "userName"), u.Email, StringComparison.OrdinalIgnoreCase)) throw Fail(403, "You can see only your own coupons");
    return u.Coupons;
});

Get(Account + "PingRaw", c => "pong");
Post<JToken>(Account + "StoreGCMToken", (c, b) => { Auth(c).GcmToken = b.ToString(Formatting.None); return null; });
Get(Account + "GetAppSubscription", c => Auth(c).Subscription);

Get(Account + "UnregisterDeviceByUUID", c =>
{
    var u = Auth(c);
    var uuid = Q(c, "uuid");
    if (!string.IsNullOrEmpty(Q(c, "licenceKey", false))) throw Fail(400, "Invalid licence key");
    var d = u.Devices.FirstOrDefault(x => string.Equals(x.UUID, uuid, StringComparison.OrdinalIgnoreCase)) ?? throw Fail(404, "This device is not registered");
    d.IsActive = false;
    return null;
});

Get(Account + "PingValidate", c => new PingResponse { IsValid = OptUser(c) != null, ServerTimeUtc = DateTime.UtcNow });

Get(Account + "GenerateMobileOTP", c =>
{
    var u = Auth(c);
    if (!string.Equals(Q(c, "username"), u.Email, StringComparison.OrdinalIgnoreCase)) throw Fail(403, "You can verify only your own mobile number");
    var mobile = Regex.Replace(Q(c, "mobilenumber"), @"[\s-]", "");
    if (!Regex.IsMatch(mobile, @"^(\+91)?[6-9]\d{9}$")) throw Fail(400, "Please enter a valid 10 digit mobile number");
    u.PendingMobile = mobile;
    u.PendingOtp = Store.NewCode(6);
    u.OtpExpiry = DateTime.UtcNow.AddMinutes(10);
    u.CodeFailures = 0;
    Console.WriteLine($"[sms] to {mobile}: your verification code is {u.PendingOtp} (valid 10 minutes)");
    return null;
});

Get(Account + "VerifyMobileOTP", c =>
{
    var u = Auth(c);
    if (!string.Equals(Q(c, "username"), u.Email, StringComparison.OrdinalIgnoreCase)) throw Fail(403, "You can verify only your own mobile number");
    if (u.PendingOtp == null || u.OtpExpiry < DateTime.UtcNow || Q(c, "otp").Trim() != u.PendingOtp)
    {
        if (u.PendingOtp != null && ++u.CodeFailures >= 5) u.PendingOtp = null;  // five wrong tries end the OTP
        throw Fail(400, "Invalid or expired OTP");
    }
    u.Mobile = u.PendingMobile;
    u.MobileVerified = true;
    u.PendingOtp = null;
    return null;
});

Get(Account + "HasAcceptedTerms", c => Auth(c).AcceptedFreeTerms);
Get(Account + "AcceptFreeLicenceTerms", c => Auth(c).AcceptedFreeTerms = true);

// ---------------------------------------------------------------- content: /api/enews/om/

const string Om = "/api/enews/om/";

Get(Om + "GetSubjects", c => seed.Subjects);

Post<OMSearchCriteria>(Om + "GetOMListForSubject", (c, b) => Paging.Page(seed.OMs
    .Where(o => !o.IsDeleted && SubjectIs(o.SubjectID, b.SubjectID, b.Subject))
    .Where(o => b.IsGSR == null || b.IsGSR == !string.IsNullOrEmpty(o.GSRKey))
    .Where(o => b.Year == null || o.OM?.Dated.Year == b.Year || o.SNYear == b.Year)
    .Where(o => Paging.Matches(b.Keyword, o.Title, o.OM?.Number, o.GI))
    .OrderByDescending(o => o.OM?.Dated).Select(Store.Slim), b.PagingData));

// Announcements by date window and keyword. A signed-in user gets a link to the content (encrypted as other content);
// otherwise the content comes with the announcement.
Post<AnnouncementSearchCriteria>(Om + "GetAnnouncements", (c, b) =>
{
    var u = OptUser(c);
    return Paging.Page(seed.Announcements
        .Where(a => (b.FromDate == null || a.Date >= b.FromDate) && (b.ToDate == null || a.Date <= b.ToDate))
        .Where(a => Paging.Matches(b.Keyword, a.Title))
        .OrderByDescending(a => a.Date)
        .Select(a =>
        {
            var x = Store.Clone<AnnouncementDetailInfo>(a);
            if (u != null) { x.Content = null; x.ContentURL = $"{Base(c)}/content/{(int)EntityType.Announcement}/{a.PID}?t={store.FileToken(u)}"; }
            return x;
        }), b.PagingData);
});

Post<CaseLawSearchCriteria>(Om + "GetCaseLawsForSubject", (c, b) => Paging.Page(seed.CaseLaws
    .Where(x => !x.IsDeleted && SubjectIs(x.SubjectID, b.SubjectID, b.Subject) && (b.PID == null || x.PID == b.PID))
    .Where(x => Paging.Matches(b.Keyword, x.Title, x.Citation, x.Parties))
    .OrderByDescending(x => x.Dated).Select(Store.Slim), b.PagingData));

Post<ForumSearchCriteria>(Om + "GetReadersForumsForSubject", (c, b) => Paging.Page(seed.Forums
    .Where(x => !x.IsDeleted && x.IsPublished && SubjectIs(x.SubjectID, b.SubjectID, b.Subject))
    .Where(x => Paging.Matches(b.Keyword, x.Title, x.Query, x.Party))
    .OrderByDescending(x => x.Dated).Select(Store.Slim), b.PagingData));

Post<RuleSearchCriteria>(Om + "GetRulesForSubject", (c, b) => Paging.Page(store.LatestRules()
    .Where(r => b.SubjectID == null || r.SubjectID == b.SubjectID)
    .Where(r => string.IsNullOrEmpty(b.RuleType) || b.RuleType is "ALL" or "ANY" || string.Equals(Store.RuleTypeCode(r.RuleType), b.RuleType, StringComparison.OrdinalIgnoreCase))
    .Where(r => Paging.Matches(b.SearchText ?? b.Keyword, r.Title, r.RuleNo, r.SubTitle))
    .OrderBy(r => r.Sort, StringComparer.Ordinal).Select(Store.Slim), b.PagingData));

Get(Om + "GetOMbyPID", c => Store.Slim(seed.OMs.FirstOrDefault(o => o.PID == QL(c, "pid")) ?? throw Fail(404, "Office memorandum not found")));
Get(Om + "GetCLbyPID", c => Store.Slim(seed.CaseLaws.FirstOrDefault(o => o.PID == QL(c, "pid")) ?? throw Fail(404, "Case law not found")));
Get(Om + "GetRFbyPID", c => Store.Slim(seed.Forums.FirstOrDefault(o => o.PID == QL(c, "pid")) ?? throw Fail(404, "Query not found")));
Get(Om + "GetRUbyPID", c => Store.Slim(seed.Rules.FirstOrDefault(o => o.PID == QL(c, "pid")) ?? throw Fail(404, "Rule not found")));
Get(Om + "GetRuleInfo", c => Store.Slim(store.LatestRules().FirstOrDefault(r => r.RuleKey == Q(c, "ruleKey")) ?? throw Fail(404, "Rule not found")));
Get(Om + "GetRuleInfoVersions", c => seed.Rules.Where(r => r.RuleKey == Q(c, "ruleKey")).OrderByDescending(r => r.Version).Select(Store.Slim).ToList());
Get(Om + "GetGidInfoForRuleKey", c =>
    seed.Rules.FirstOrDefault(r => r.RuleKey == Q(c, "ruleKey") && r.Version == QL(c, "version"))?.GIDList ?? new List<GIDInfo>());

Get(Om + "GetOMListForOMKey2", c =>
{
    var key = Q(c, "omKey");
    var subject = Q(c, "subject", false);
    return seed.OMs.Where(o => Store.OMKey(o) == key || (QB(c, "isGSR") && o.GSRKey == key))
        .Where(o => SubjectIs(o.SubjectID, null, subject)).Select(Store.Slim).ToList();
});

Get(Om + "GetOMForIndex", c =>
{
    var (i, year, annual) = (QL(c, "index"), QL(c, "year"), QB(c, "isAnnual"));
    return seed.OMs.Where(o => annual ? o.ANI == i && o.ANYear == year : o.SNI == i && o.SNYear == year).Select(Store.Slim).ToList();
});

Get(Om + "GetCaseLawsForKey", c => seed.CaseLaws.Where(x => x.CitationKey == Q(c, "clKey")).Select(Store.Slim).ToList());

Get(Om + "GetRelatedForum", c => Paging.Page(store.RelatedForums((EntityType)QL(c, "entityType"), QL(c, "pid")),
    new PageInfo((int)QL(c, "pageIndex"), 20)));

Get(Om + "GetContentUrl", c =>
{
    var u = Auth(c);
    var (pid, entity) = (QL(c, "pid"), (EntityType)QL(c, "entity"));
    var item = store.Item(entity, pid) ?? throw Fail(404, "This item is not available");
    var rule = seed.Rules.FirstOrDefault(r => r.PID == pid);
    var isAct = entity is EntityType.Rule or EntityType.Act && rule != null && Store.IsAct(rule);
    if (u.Subscription.EndUTC < DateTime.UtcNow) throw Fail(403, $"Your {u.Subscription.SchemeName} plan has expired. Please renew your subscription");
    var access = store.Access(u, entity, item.SubjectID, isAct);
    if (access?.IsEnabled != true && !store.BoughtSubjectAccess(u, item.SubjectID))
        throw Fail(403, $"Your {u.Subscription.SchemeName} plan does not include this content. Please upgrade");
    var isRule = entity is EntityType.Rule or EntityType.Act && rule != null;
    return new ContentUrlInfo
    {
        Url = $"{Base(c)}/content/{(int)entity}/{pid}?t={store.FileToken(u)}",
        Queries = store.RelatedForums(entity, pid).ToList(),
        GIDs = isRule ? rule.GIDList ?? new List<GIDInfo>() : new List<GIDInfo>(),
        Versions = isRule ? seed.Rules.Where(r => r.RuleKey == rule.RuleKey).OrderByDescending(r => r.Version).Select(Store.Slim).ToList() : new List<RuleInfo>()
    };
});

Post<AppDownloadRequest>(Om + "RegisterDownloadRequest", (c, b) =>
{
    var u = Auth(c);
    var item = store.Item((EntityType)b.EntityType, b.PID) ?? throw Fail(404, "This item is not available");
    var access = u.Subscription.AccessControl?.DownloadRequest;
    if (access?.IsEnabled != true)
        return new DownloadRequestResult { ErrorReason = $"Downloads are not included in your {u.Subscription.SchemeName} plan. Please upgrade" };
    var mine = store.Downloads.Where(d => d.Email == u.Email).ToList();
    var existing = mine.FirstOrDefault(d => d.PID == b.PID && d.EntityType == b.EntityType);
    if (existing != null) return new DownloadRequestResult { Queued = true };
    var since = DateTime.UtcNow.AddDays(-(access.Days ?? 36500));
    if (access.Times != null && mine.Count(d => d.RequestedUTC > since) >= access.Times)
        return new DownloadRequestResult { ErrorReason = $"You have used all {access.Times} downloads of your plan" };
    var id = store.NextId();
    store.Downloads.Add(new AppDownloadRequest
    {
        ID = id, PID = b.PID, EntityType = b.EntityType, CustomerCode = u.CustomerCode, Email = u.Email, Name = u.Name,
        Title = item.Title, Scheme = u.Subscription.SchemeName, IAPTransaction = b.IAPTransaction, UUID = b.UUID,
        RequestedUTC = DateTime.UtcNow, Status = "Completed", URL = $"{Base(c)}/files/download/{id}/{Store.NewToken()[..16]}.pdf"
    });
    Console.WriteLine($"[download] {u.Email} requested '{item.Title}' (#{id})");
    return new DownloadRequestResult { Queued = true };
});

Get(Om + "GetRequestedDownloads", c =>
{
    var u = Auth(c);
    Own(u, Q(c, "customerCode"));
    return new List<List<AppDownloadRequest>> { store.Downloads.Where(d => d.Email == u.Email).ToList() };
});

Get(Om + "GetGSRNotificationsForSubject", c =>
    seed.OMs.Where(o => !string.IsNullOrEmpty(o.GSRKey) && o.SubjectID == QL(c, "subjectID")).Select(Store.Slim).ToList());

Get(Om + "GetChapters", c => seed.Subjects.Where(s => s.Chapter != null).Select(s => s.Chapter).GroupBy(x => x.ID).Select(g => g.First()).OrderBy(x => x.ID).ToList());
Get(Om + "GetConfigDetails", c => seed.Config);
Get(Om + "GetFillableForms", c => seed.Forms.Select(f =>
{
    var x = Store.Clone<Taltevo.CommonTypes.Types.FillableForm>(f);
    x.PdfUrl = $"{Base(c)}/files/form/{f.Key}.pdf";
    return x;
}).ToList());

// ---------------------------------------------------------------- subscription: /api/enews/Subscription/

const string Sub = "/api/enews/Subscription/";

Get(Sub + "GetSubscriptionPlans", c => seed.Plans.Where(p => p.IsEnabled).ToList());
Post<List<AppSchemeType>>(Sub + "GetSubscriptionPlansDetails", (c, b) => seed.Plans.Where(p => p.IsEnabled && b.Contains((AppSchemeType)p.GetSchemeType())).ToList());
Post<List<short>>(Sub + "GetSubscriptionPlansDetails2", (c, b) => seed.Plans.Where(p => p.IsEnabled && b.Contains(p.GetSchemeType())).ToList());

IEnumerable<string> ConsumableProducts() => seed.Subjects.Where(s => s.IAP != null)
    .SelectMany(s => Regex.Matches(s.IAP, "\"IAPRef\"\\s*:\\s*\"([^\"]+)\"").Select(m => m.Groups[1].Value))
    .Append(new ClarificationInfo().IAPRef);

Post<IAPPaymentInfo>(Sub + "InAppPurchase", (c, b) =>
{
    var u = Auth(c);
    if (string.IsNullOrWhiteSpace(b.TransactionID)) throw Fail(400, "The purchase has no transaction id");
    var plan = seed.Plans.FirstOrDefault(p => p.IAPRef != null && p.IAPRef == b.ProductID);
    if (plan != null)
        u.Subscription = store.NewSubscription(plan.GetSchemeType(), b.Days > 0 ? b.Days : null);
    else if (ConsumableProducts().Contains(b.ProductID))
    { if (!u.Consumables.Contains(b.ProductID)) u.Consumables.Add(b.ProductID); }
    else throw Fail(400, $"Unknown product '{b.ProductID}'");
    Console.WriteLine($"[purchase] {u.Email} bought {b.ProductID} (transaction {b.TransactionID})");
    return null;
});

Get(Sub + "GetPurchasedConsumables", c => Auth(c).Consumables.Select(p => (p, true)).ToList());

Get(Sub + "SubscribeToPlanByCode", c =>
{
    var u = Auth(c);
    var code = Q(c, "code").Trim().ToUpperInvariant();
    if (!seed.PlanCodes.TryGetValue(code, out var pc)) throw Fail(400, "Invalid subscription code");
    if (!u.UsedPlanCodes.Add(code)) throw Fail(400, "You have already used this code");
    u.Subscription = store.NewSubscription(pc.SchemeType, pc.Days);
    return null;
});

Get(Sub + "GetAppSchemeAccessControl", c => store.Plan((short)QL(c, "schemeID")) ?? throw Fail(404, "Unknown subscription plan"));

// ---------------------------------------------------------------- utility: /api/enews/utility/

const string Util = "/api/enews/utility/";

Get(Util + "GetMCQSubjectList", c => seed.Subjects.ToDictionary(s => s.Name, s => seed.MCQs.Count(m => m.SubjectID == s.ID && !m.IsDeleted)));
Get(Util + "GetMCQSubjectList2", c => seed.Subjects.ToDictionary(s => s.Name, s =>
{
    var n = seed.MCQs.Count(m => m.SubjectID == s.ID && !m.IsDeleted);
    return ((short?)s.ID, n, $"{n} questions");
}));

void CheckMCQ(User u, IEnumerable<long> subjectIDs, bool random)
{
    if (u.Subscription.EndUTC < DateTime.UtcNow) throw Fail(403, "Your plan has expired. Please renew your subscription");
    var access = u.Subscription.AccessControl?.MCQAccess;
    if (random && access?.IsRandomTestEnabled != true) throw Fail(403, "Please upgrade your plan to take random tests");
    foreach (var id in subjectIDs)
    {
        var s = seed.Subjects.FirstOrDefault(x => x.ID == id);
        var bought = s?.IAP != null && u.Consumables.Any(p => s.IAP.Contains("\"MCQ\":{\"IAPRef\":\"" + p + "\""));
        if (store.Access(u, EntityType.MCQ, id, false)?.IsEnabled != true && !bought) throw Fail(403, $"Your plan does not include the MCQs of {s?.Name}");
    }
}

MCQInfoPack Pack(IList<MCQInfoMini> questions, string title, int? limit) => new()
{
    MCQForSubject = questions.Take(limit ?? int.MaxValue).ToList(), Title = title, Count = Math.Min(questions.Count, limit ?? int.MaxValue),
    SubjectNames = string.Join(", ", questions.Select(q => q.Subject).Distinct())
};

Get(Util + "GetMCQPackByCustomerCode", c =>
{
    var u = Auth(c);
    Own(u, Q(c, "custCode"));
    var limit = u.Subscription.AccessControl?.MCQAccess?.Times;
    return seed.Subjects.Where(s => store.Access(u, EntityType.MCQ, s.ID, false)?.IsEnabled == true)
        .Select(s => Pack(seed.MCQs.Where(m => m.SubjectID == s.ID).ToList(), s.Name, limit)).Where(p => p.Count > 0).ToList();
});

Post<MCQSearchBySubject>(Util + "GetMCQBySubjects", (c, b) =>
{
    var u = Auth(c);
    var subjects = (b.Subjects ?? Array.Empty<string>()).Select(n => Subject(n) ?? throw Fail(404, $"Unknown subject '{n}'")).ToList();
    CheckMCQ(u, subjects.Select(s => (long)s.ID), false);
    var list = seed.MCQs.Where(m => !m.IsDeleted && subjects.Any(s => s.ID == m.SubjectID))
        .Where(m => b.IsValidated == null || m.IsValidated == b.IsValidated)
        .Where(m => Paging.Matches(b.SearchText, m.Question)).OrderBy(m => m.SubjectID).ThenBy(m => m.QuestionNo).ToList();
    return Pack(list, string.Join(", ", subjects.Select(s => s.Name)), b.FetchCount ?? u.Subscription.AccessControl?.MCQAccess?.Times);
});

Get(Util + "GetRandomMCQs2", c =>
{
    var u = Auth(c);
    var ids = c.Request.Query["subjects"].Select(s => long.TryParse(s, out var v) ? v : throw Fail(400, "Subjects must be numbers")).ToList();
    CheckMCQ(u, ids, true);
    var pool = seed.MCQs.Where(m => !m.IsDeleted && ids.Contains(m.SubjectID)).OrderBy(_ => Random.Shared.Next()).ToList();
    return Pack(pool, "Random test", (int)QL(c, "num"));
});

Get(Util + "GetCGHSLocations", c => seed.CGHSLocations.Select(l => { l.TotalHospitals = seed.Hospitals.Count(h => h.CGHSLocationID == l.CGHSLocationID); return l; }).ToList());
Post<CGHSSearchCriteria>(Util + "GetCGHS", (c, b) => Paging.Page(seed.Hospitals
    .Where(h => b.CGHSLocationID == null || h.CGHSLocationID == b.CGHSLocationID)
    .Where(h => Paging.Matches(b.Keyword, h.Hospital, h.Specialities, h.Address)).OrderBy(h => h.Hospital), b.PagingData));
Get(Util + "GetConfiguration", c => seed.Config);
Get(Util + "IsDemoBuild", c => false);
Post<AppFeatrureAccessRequest>(Util + "LogFeatureAccess", (c, b) => { store.FeatureLog.Add(b); return true; });
Get(Util + "SendPaymentModesInformationEmail", c =>
{
    var u = Auth(c);
    Console.WriteLine($"[mail] to {u.Email}: payment modes information for {Q(c, "name", false) ?? u.Name}");
    return true;
});

// ---------------------------------------------------------------- store items: /api/items/

IEnumerable<ItemInfoSlim> AllItems() => seed.Books.Concat(seed.EBooks.Select(e => e.Detail));
ItemInfoSlim FindItem(long? id) => AllItems().FirstOrDefault(i => i.ID == id);

Post<ItemSearchCriteria2>("/api/items/Search", (c, b) => Paging.Page(AllItems()
    .Where(i => string.IsNullOrEmpty(b.ItemCode) || (b.MatchEntireTextForItemCode ? string.Equals(i.ItemCode, b.ItemCode, StringComparison.OrdinalIgnoreCase) : i.ItemCode.Contains(b.ItemCode, StringComparison.OrdinalIgnoreCase)))
    .Where(i => b.ItemCodes == null || !b.ItemCodes.Any() || b.ItemCodes.Contains(i.ItemCode))
    .Where(i => b.ItemIDs == null || b.ItemIDs.Count == 0 || b.ItemIDs.Contains(i.ID ?? 0))
    .Where(i => b.RequiredArticleTypes == null || b.RequiredArticleTypes.Count == 0 || b.RequiredArticleTypes.Contains(i.ItemClassSlim.ArticleType))
    .Where(i => b.ArticleType == null || i.ItemClassSlim.ArticleType == b.ArticleType)
    .Where(i => b.BookCategory == null || b.BookCategory == BookCategory.All || i.ItemClassSlim.BookCategory == b.BookCategory)
    .Where(i => string.IsNullOrEmpty(b.FGEdition) || i.FGEdition == b.FGEdition)
    .Where(i => b.IsNewRelease == null || i.IsNewRelease == b.IsNewRelease)
    .Where(i => b.IsOnlinePurchaseAvailable == null || i.IsOnlinePurchaseAvailable == b.IsOnlinePurchaseAvailable)
    .Where(i => Paging.Matches(b.ItemName, i.ItemClassSlim.Name) && Paging.Matches(b.Keyword, i.ItemClassSlim.Name, i.ItemCode, i.FGAuthor, i.FGSynopsis))
    .OrderBy(i => i.ItemClassSlim.Name), b.PagingData));

Get("/api/items/RegisterNotifyStockAlarm", c =>
{
    var u = Auth(c);
    var item = FindItem(QL(c, "itemID")) ?? throw Fail(404, "Item not found");
    if (!store.StockAlarms.Contains((item.ID.Value, u.Email))) store.StockAlarms.Add((item.ID.Value, u.Email));
    Console.WriteLine($"[stock] {u.Email} will be told when {item.ItemCode} is back in stock");
    return true;
});

// Called by FreeDownloadsPage as Services.Items.GetDownloads(""), which ItemsService lacks: the free downloads, in groups.
Get("/api/items/GetDownloads", c => seed.FreeDownloads.GroupBy(d => d.Group).Select(g => g.Select(d =>
{
    var x = Store.Clone<DownloadLink>(d);
    x.Url = $"{Base(c)}/files/free/{d.ID}.pdf";
    return x;
}).ToList()).ToList());

// ---------------------------------------------------------------- e-books: /api/enews/EPublishing/

const string Ebk = "/api/enews/EPublishing/";

bool CanRead(User u, EBook e) => e.IsFree || (u != null && (u.Subscription.AccessControl?.CloudbooksAccess?.InPlanAccess == true
    || u.EBookAccess.Contains(e.Detail.ID ?? 0)
    || store.Orders.Any(o => o.CustomerCode == u.CustomerCode && o.NewOrderStatus != OrderStatus2.Cancelled && o.Receipt?.Status == PaymentStatus.Success && o.Items.Any(i => i.ItemCode == e.Detail.ItemCode))));

object SearchEBooks(HttpContext c, EBookSearchCriteria b)
{
    var u = OptUser(c);
    return Paging.Page(seed.EBooks
        .Where(e => string.IsNullOrEmpty(b.Code) || string.Equals(e.Detail.ItemCode, b.Code, StringComparison.OrdinalIgnoreCase))
        .Where(e => string.IsNullOrEmpty(b.Edition) || e.Detail.FGEdition == b.Edition)
        .Where(e => b.Category == null || b.Category == BookCategory.All || e.Detail.ItemClassSlim.BookCategory == b.Category)
        .Where(e => b.IsFree == null || e.IsFree == b.IsFree)
        .Where(e => Paging.Matches(b.Keyword, e.Detail.ItemClassSlim.Name, e.Detail.ItemCode))
        .Select(e =>
        {
            var x = Store.Clone<EBook>(e);
            foreach (var build in x.Builds ?? new List<EBookBuildInfo>()) { build.IsAccessible = CanRead(u, e); build.PassPhrase = null; }
            return x;
        }).OrderByDescending(e => e.LastUpdated), b.PagingData);
}
Post<EBookSearchCriteria>(Ebk + "SearchEBooks", SearchEBooks);
Post<EBookSearchCriteria>(Ebk + "SearchEBooks2", SearchEBooks);
Post<EBookSearchCriteria>(Ebk + "SearchEBooks3", SearchEBooks);

(EBook Book, EBookBuildInfo Build) FindBuild(string uid) =>
    seed.EBooks.SelectMany(e => (e.Builds ?? new List<EBookBuildInfo>()).Select(b => (e, b)))
        .FirstOrDefault(x => x.b.UID == uid || (x.e.Detail.UID == uid && x.b == x.e.LatestBuild)) is var (e, b) && e != null
        ? (e, b) : throw Fail(404, "E-book not found");

Get(Ebk + "GetEBookLink", c =>
{
    var u = Auth(c);
    var (book, build) = FindBuild(Q(c, "uuid"));
    if (!CanRead(u, book)) throw Fail(403, "Please buy this e-book, or upgrade your plan, to read it");
    return $"{Base(c)}/files/ebook/{build.UID}.pdf?t={store.FileToken(u)}";
});

Get(Ebk + "GetPassPhrase", c =>
{
    var u = Auth(c);
    var (book, build) = FindBuild(Q(c, "uid"));
    if (!CanRead(u, book)) throw Fail(403, "Please buy this e-book, or upgrade your plan, to read it");
    // sent encrypted for this device and user, as the app's EBookViewModel.GetPassPhrase decrypts it
    return Documents.Encrypt(build.PassPhrase, Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(c.Request.Headers["X-Device-ID"] + u.Email.ToLowerInvariant())));
});

Get(Ebk + "GetAppInfo", c =>
{
    var x = Store.Clone<MellelixAppInfo>(seed.AppInfo);
    if (x.ReleasNotesLink?.StartsWith("/") == true) x.ReleasNotesLink = Base(c) + x.ReleasNotesLink;
    return x;
});

Get(Ebk + "GetLatestAccessibleBuild", c =>
{
    var u = Auth(c);
    var book = seed.EBooks.FirstOrDefault(e => e.Detail.ID == QL(c, "ID")) ?? throw Fail(404, "E-book not found");
    if (!CanRead(u, book)) throw Fail(403, "Please buy this e-book, or upgrade your plan, to read it");
    return book;
});

Get(Ebk + "RequestAccess", c =>
{
    var u = Auth(c);
    if (!seed.EBookAccessKeys.TryGetValue(Q(c, "accessKey").Trim().ToUpperInvariant(), out var id)) throw Fail(400, "Invalid access key");
    u.EBookAccess.Add(id);
    return null;
});

Get(Ebk + "GetOMList", c =>
{
    var (book, _) = FindBuild(Q(c, "uid"));
    var m = book.Magazine;
    var oms = seed.OMs.Where(o => m == null || !m.IsMagazine || (o.OM?.Dated.Year == m.IssueYear && o.OM?.Dated.Month <= m.IssueMonth))
        .OrderByDescending(o => o.OM?.Dated).Select(Store.Slim);
    return Paging.Page(oms, new PageInfo((int)QL(c, "pageIndex"), 20)).Result;
});

// ---------------------------------------------------------------- addresses: /api/appcart/ (and AddCustomerAddress of the cart)

List<AddressInfo> AddressesOf(User u) => store.Addresses.Where(a => a.CustomerCode == u.CustomerCode).ToList();

AddressInfo AddAddress(User u, AddressInfo a)
{
    if (string.IsNullOrWhiteSpace(a.Name)) a.Name = u.Name; // the app's address form asks no name: the account's
    if (string.IsNullOrWhiteSpace(a.Address1)) throw Fail(400, "Please enter the address");
    if (string.IsNullOrWhiteSpace(a.City)) throw Fail(400, "Please enter the city");
    if (!Regex.IsMatch(a.Pincode ?? "", @"^\d{6}$")) throw Fail(400, "Please enter a 6 digit PIN code");
    if (!string.IsNullOrEmpty(a.MobilePhone) && !Regex.IsMatch(a.MobilePhone, @"^(\+91)?[6-9]\d{9}$")) throw Fail(400, "Please enter a valid mobile number");
    a.ID = store.NextId();
    a.CustomerCode = u.CustomerCode;
    var mine = AddressesOf(u);
    // The address made at registration holds only the name: a real address replaces it as the default.
    if (a.IsDefault || !mine.Any(x => x.IsDefault && !string.IsNullOrEmpty(x.Address1)))
    {
        mine.ForEach(x => x.IsDefault = false);
        a.IsDefault = true;
    }
    store.Addresses.Add(a);
    return a;
}

Get("/api/appcart/GetCustomerAddress", c => { var u = Auth(c); Own(u, Q(c, "customerCode")); return AddressesOf(u); });
Get("/api/appcart/GetCustomerDefaultAddress", c =>
{
    var u = Auth(c);
    Own(u, Q(c, "customerCode"));
    var mine = AddressesOf(u);
    return mine.FirstOrDefault(a => a.IsDefault) ?? mine.FirstOrDefault();
});
Get("/api/appcart/SetCustomerDefaultAddress", c =>
{
    var u = Auth(c);
    Own(u, Q(c, "stkhdrCode"));
    var mine = AddressesOf(u);
    var a = mine.FirstOrDefault(x => x.ID == QL(c, "addressID")) ?? throw Fail(404, "Address not found");
    mine.ForEach(x => x.IsDefault = x == a);
    return a;
});
Post<AddressInfo>("/api/appcart/AddCustomerAddress", (c, b) => AddAddress(Auth(c), b));

// ---------------------------------------------------------------- cart and orders: /api/AppShoppingCart/

const string Cart = "/api/AppShoppingCart/";

CouponResult CheckCoupon(User u, string code, decimal amount, decimal shipping, out decimal discount, out CouponInfo coupon)
{
    discount = 0;
    coupon = seed.Coupons.Concat(u?.Coupons ?? new List<CouponInfo>()).FirstOrDefault(x => string.Equals(x.CouponCode, code.Trim(), StringComparison.OrdinalIgnoreCase));
    var r = new CouponResult { CouponCode = code };
    if (coupon == null) { r.Status = CouponStatus.Invalid; r.Message = "Invalid coupon code"; return r; }
    if (!coupon.IsEnabled || DateTime.UtcNow < coupon.ValidFrom || DateTime.UtcNow > coupon.ValidUntil) { r.Status = CouponStatus.Expired; r.Message = "This coupon has expired"; return r; }
    if (coupon.IsUsed) { r.Status = CouponStatus.Availed; r.Message = "This coupon has already been used"; return r; }
    if (coupon.MinAmount > amount) { r.Status = CouponStatus.NotApplicable; r.Message = $"This coupon needs an order of at least Rs {coupon.MinAmount:0}"; return r; }
    var on = (int)coupon.ApplyOn switch { 1 => amount, 2 => shipping, _ => amount + shipping };
    discount = (int)coupon.ValType == 2 ? Math.Round(on * coupon.Value / 100, 2) : coupon.Value;
    discount = Math.Min(discount, Math.Min(on, coupon.LimitToAmount ?? decimal.MaxValue));
    r.Status = CouponStatus.Accepted;
    r.Discount = discount;
    r.Message = $"Coupon applied: Rs {discount:0.##} off";
    return r;
}

CartSummary Summarize(User u, ShoppingCart cart, out decimal discount, out CouponInfo coupon)
{
    var lines = new List<CartItem>();
    var due = new List<OOSItem>();
    foreach (var ci in cart.CartItems ?? Enumerable.Empty<CartItem>())
    {
        var item = FindItem(ci.Item?.ID) ?? throw Fail(404, $"Item {ci.Item?.ItemCode ?? ci.Item?.ID?.ToString()} is not sold");
        if (ci.Quantity <= 0) continue;
        if (!item.IsEBook && item.CurrentStock < ci.Quantity) { due.Add(new OOSItem { Item = item.ItemCode, DispatchDate = DateTime.UtcNow.Date.AddDays(21) }); continue; }
        lines.Add(new CartItem { Item = item, Quantity = ci.Quantity });
    }
    var amount = lines.Sum(l => (l.Item.OfferPrice ?? l.Item.Price) * l.Quantity);
    var physical = lines.Where(l => !l.Item.IsEBook).Sum(l => l.Quantity);
    var charge = seed.Dispatch.FirstOrDefault(d => d.Mode == cart.DispatchMode) ?? seed.Dispatch.First();
    var shipping = physical == 0 ? 0 : charge.Base + charge.PerItem * (physical - 1);
    discount = 0;
    coupon = null;
    var couponResult = string.IsNullOrWhiteSpace(cart.CouponCode) ? null : CheckCoupon(u, cart.CouponCode, amount, shipping, out discount, out coupon);
    var total = amount + shipping - discount;
    return new CartSummary
    {
        CartItems = lines, DueItems = due, Coupon = couponResult, IsPaymentNeeded = total > 0, BundleCount = physical == 0 ? 0 : 1,
        Payment = new PaymentInfo { Amount = amount, ShippingCharges = shipping, TotalDiscount = -discount, TotalTax = 0, TotalAmount = total, AdditionalCharges = new List<AdditionalCharge>() }
    };
}

Post<ShoppingCart>(Cart + "Summary", (c, b) => Summarize(OptUser(c), b, out _, out _));

Post<ShoppingCart>(Cart + "GetDispatchModesFor", (c, b) =>
    (b.CartItems ?? Enumerable.Empty<CartItem>()).All(i => FindItem(i.Item?.ID)?.IsEBook == true)
        ? new List<DispatchMode> { DispatchMode.Electronic } : seed.Dispatch.Select(d => d.Mode).ToList());

Post<AddressInfo>(Cart + "AddCustomerAddress", (c, b) => AddAddress(Auth(c), b));

OrderInfo MyOrder(User u, string code) => store.Orders.FirstOrDefault(o => o.Code == code && o.CustomerCode == u.CustomerCode) ?? throw Fail(404, "Order not found");

Post<ShoppingCart>(Cart + "PlaceOnlineOrder", (c, b) =>
{
    var u = Auth(c);
    var summary = Summarize(u, b, out var discount, out var coupon);
    if (summary.CartItems.Count == 0) throw Fail(400, "Your cart is empty");
    if (summary.DueItems.Any()) throw Fail(400, "Out of stock: " + string.Join(", ", summary.DueItems.Select(d => d.Item)) + ". Please remove these items");
    if (summary.Coupon != null && summary.Coupon.Status != CouponStatus.Accepted) throw Fail(400, summary.Coupon.Message);
    AddressInfo address = null;
    if (summary.CartItems.Any(l => !l.Item.IsEBook))
    {
        address = AddressesOf(u).FirstOrDefault(a => a.ID == b.ShippingAddressID) ?? b.DispatchAddress;
        if (string.IsNullOrWhiteSpace(address?.Address1) || string.IsNullOrWhiteSpace(address.Pincode)) throw Fail(400, "Please add a delivery address");
    }
    foreach (var l in summary.CartItems.Where(l => !l.Item.IsEBook)) l.Item.CurrentStock -= l.Quantity;
    if (coupon != null && u.Coupons.Contains(coupon)) { coupon.IsUsed = true; coupon.UsedOn = DateTime.UtcNow; }
    var amountInfo = new PaymentAmountInfo { Amount = summary.Payment.Amount, Postage = summary.Payment.ShippingCharges, Coupon = summary.Coupon, TotalPay = summary.Payment.TotalAmount };
    if (discount > 0) amountInfo.Discounts.Add(new Discount { DiscountType = DiscountType.CouponDiscount, Name = "Coupon " + coupon.CouponCode, Amount = -discount });
    var id = store.NextId();
    var order = new OrderInfo
    {
        ID = id, Code = "SO" + id, OrderDate = DateTime.UtcNow, CustomerCode = u.CustomerCode, CustomerName = u.Name, CustName = b.CustName ?? u.Name,
        DispatchMode = address == null ? DispatchMode.Electronic : b.DispatchMode, ModeOfPayment = b.PaymentMode, NewOrderStatus = OrderStatus2.OrderReceived,
        TotalAmount = summary.Payment.TotalAmount, ShippingAddress = address, DispatchedDueDate = DateTime.UtcNow.Date.AddDays(3),
        Items = summary.CartItems.Select(l => new OrderLineItem { ItemCode = l.Item.ItemCode, Name = l.Item.ItemClassSlim.Name, Quantity = l.Quantity, Rate = l.Item.OfferPrice ?? l.Item.Price, Amount = (l.Item.OfferPrice ?? l.Item.Price) * l.Quantity }).ToList(),
        Receipt = new PaymentBill { ReceiptID = store.NextId(), ReceiptDate = DateTime.UtcNow, StatusUpdate = DateTime.UtcNow, CustomerCode = u.CustomerCode,
            Status = summary.IsPaymentNeeded ? PaymentStatus.Pending : PaymentStatus.Success, AmountInfo = amountInfo, PaidFor = "SO" + id,
            Payments = new List<PaymentTransaction>() }
    };
    store.Orders.Add(order);
    Console.WriteLine($"[order] {u.Email} placed {order.Code} for Rs {order.TotalAmount:0.##}");
    var result = new SaleResult { OrderCode = order.Code, SubCode = id };
    if (summary.IsPaymentNeeded)
        result.GatewayInfo = new PaymentGatewayInfo
        {
            PaymentID = order.Receipt.ReceiptID.Value, Gateway = b.Gateway ?? "Paynimo", GatewayURL = $"{Base(c)}/gateway/pay",
            PostParameters = new Dictionary<string, string> { ["orderCode"] = order.Code, ["paymentID"] = order.Receipt.ReceiptID.ToString(), ["amount"] = order.TotalAmount.ToString("0.00") }
        };
    return result;
});

Get(Cart + "GetOrderInfo", c => MyOrder(Auth(c), Q(c, "orderCode")));
Get(Cart + "ListOrders", c => { var u = Auth(c); return store.Orders.Where(o => o.CustomerCode == u.CustomerCode).OrderByDescending(o => o.OrderDate).ToList(); });

Post<SalesSearchCriteria>(Cart + "SearchOrders", (c, b) =>
{
    var u = Auth(c);
    return Paging.Page(store.Orders.Where(o => o.CustomerCode == u.CustomerCode)
        .Where(o => string.IsNullOrEmpty(b.OrderCode) || o.Code == b.OrderCode)
        .Where(o => b.OrderCodes == null || !b.OrderCodes.Any() || b.OrderCodes.Contains(o.Code))
        .Where(o => b.NewStatus == null || o.NewOrderStatus == b.NewStatus)
        .Where(o => (b.FromDate == null || o.OrderDate >= b.FromDate) && (b.ToDate == null || o.OrderDate <= b.ToDate.Value.Date.AddDays(1)))
        .Where(o => Paging.Matches(b.Keyword, new[] { o.Code }.Concat(o.Items.Select(i => i.Name)).ToArray()))
        .OrderByDescending(o => o.OrderDate), b.PagingData);
});

Get(Cart + "CancelOrder", c =>
{
    var u = Auth(c);
    var o = MyOrder(u, Q(c, "orderCode"));
    if (o.NewOrderStatus is not (OrderStatus2.OrderReceived or OrderStatus2.PendingDispatch)) throw Fail(400, "This order can no longer be cancelled");
    o.NewOrderStatus = OrderStatus2.Cancelled;
    o.Receipt.Remarks = Q(c, "remarks", false);
    foreach (var l in o.Items) { var item = AllItems().FirstOrDefault(i => i.ItemCode == l.ItemCode); if (item != null && !item.IsEBook) item.CurrentStock += l.Quantity; }
    Console.WriteLine($"[order] {u.Email} cancelled {o.Code}" + (o.Receipt.Status == PaymentStatus.Success ? $"; refund of Rs {o.TotalAmount:0.##} due" : ""));
    return o;
});

Get(Cart + "GetDispatchInfo", c =>
{
    var o = MyOrder(Auth(c), Q(c, "orderCode"));
    if (o.ShippingAddress == null) return new List<SaleOrderDispatchInfo>();
    var weight = o.Items.Sum(l => (AllItems().FirstOrDefault(i => i.ItemCode == l.ItemCode)?.Weight ?? 0) * l.Quantity);
    return new List<SaleOrderDispatchInfo> { new()
    {
        ID = o.ID, SummaryID = o.ID, ArticleType = ArticleType.Book, ArticleClass = "Books", Dispatch = o.DispatchMode, BundleNo = 1,
        ExpectedWeight = weight, PostageAmount = o.Receipt.AmountInfo.Postage, IsDispatched = o.NewOrderStatus == OrderStatus2.Dispatched,
        DispatchedUTC = o.DispatchedUTC, SaleOrderCode = o.Code, StakeholderCode = o.CustomerCode
    } };
});

Get(Cart + "UpdateAddress", c =>
{
    var u = Auth(c);
    var o = MyOrder(u, Q(c, "orderCode"));
    if (o.NewOrderStatus is not (OrderStatus2.OrderReceived or OrderStatus2.PendingDispatch)) throw Fail(400, "The address of a dispatched or cancelled order cannot be changed");
    o.ShippingAddress = AddressesOf(u).FirstOrDefault(a => a.ID == QL(c, "addressID")) ?? throw Fail(404, "Address not found");
    return o;
});

// The payment gateway the order's GatewayInfo points to, a billing service: its stand-in takes no payment. It answers
// as a gateway does when the payment is not made (back to its failure page), and the order stays unpaid.
app.MapMethods("/gateway/pay", new[] { "GET", "POST" }, async (HttpContext c) =>
{
    var form = c.Request.HasFormContentType ? await c.Request.ReadFormAsync() : null;
    string F(string k) => form?[k].FirstOrDefault() ?? c.Request.Query[k].FirstOrDefault();
    lock (store.Lock)
    {
        var o = store.Orders.FirstOrDefault(x => x.Code == F("orderCode") && x.Receipt?.ReceiptID.ToString() == F("paymentID"));
        if (o == null) return Results.Content(Documents.Html("Payment failed", "<p>Unknown order or payment.</p>"), "text/html", null, 404);
        Console.WriteLine($"[gateway] payment {o.Receipt.ReceiptID} of Rs {o.TotalAmount:0.##} for {o.Code} not made; the order stays unpaid");
        return Results.Redirect($"/gateway/failure?orderCode={o.Code}");
    }
});
app.MapGet("/gateway/failure", (HttpContext c) => Results.Content(Documents.Html("Payment failed", $"<p>No payment was received for order {c.Request.Query["orderCode"]}.</p>"), "text/html"));

// ---------------------------------------------------------------- Ask Taltevo: /api/enews/AskTaltevo/

const string Ask = "/api/enews/AskTaltevo/";

ClarificationInfo Ticket(User u, string ticketNo) =>
    store.Clarifications.FirstOrDefault(t => t.TicketNo == ticketNo) ?? throw Fail(404, "Query not found");

Post<ClarificationSearchCriteria>(Ask + "SearchClarifications", (c, b) =>
{
    var u = Auth(c);
    return Paging.Page(store.Clarifications
        .Where(t => t.CustomerCode == (b.CustomerCode ?? u.CustomerCode) && (b.CustomerCode == null || b.CustomerCode == u.CustomerCode || b.Ticket != null))
        .Where(t => b.Ticket == null || t.TicketNo == b.Ticket)
        .Where(t => b.Status == null || t.Status == b.Status)
        .Where(t => Paging.Matches(b.Keyword, t.Subject, t.TicketNo, store.ClarificationContents[t.TicketNo].Query))
        .OrderByDescending(t => t.SubmissionDate), b.PagingData);
});

Get(Ask + "GetClarificationsAfter", c =>
{
    var u = Auth(c);
    var after = DateTime.TryParse(Q(c, "after"), null, System.Globalization.DateTimeStyles.RoundtripKind, out var d) ? d : throw Fail(400, "'after' must be a date");
    return store.Clarifications.Where(t => t.CustomerCode == u.CustomerCode && t.SubmissionDate > after).ToList();
});

Post<ClarificationQueryInfo>(Ask + "SubmitQuery", (c, b) =>
{
    var u = Auth(c);
    var access = u.Subscription.AccessControl?.AskTaltevoAccess;
    var bought = u.Consumables.Contains(new ClarificationInfo().IAPRef);
    if (access?.IsEnabled != true && !bought) throw Fail(403, $"Ask Taltevo is not included in your {u.Subscription.SchemeName} plan. Please upgrade");
    var used = store.Clarifications.Count(t => t.CustomerCode == u.CustomerCode && t.SubmissionDate >= u.Subscription.StartDate);
    if (!bought && access.Times != null && used >= access.Times) throw Fail(403, $"You have used all {access.Times} queries of your plan");
    if (b.TermsAccepted != true) throw Fail(400, "Please accept the terms of Ask Taltevo");
    if (string.IsNullOrWhiteSpace(b.Query)) throw Fail(400, "Please type your query");
    var id = store.NextId();
    var t = new ClarificationInfo
    {
        ID = id, TicketNo = "AT" + id, CustomerCode = u.CustomerCode, CustomerName = u.Name, CustomerEmail = u.Email,
        CustomerDesignation = b.Designation, CustomerDepartment = b.Department, SubmissionDate = DateTime.UtcNow, Expiry = DateTime.UtcNow.AddDays(2),
        Status = ClarificationStatus.PendingApproval, Subject = b.Subject, SubjectID = Subject(b.Subject)?.ID, period = b.period,
        SubscriptionScheme = u.Subscription.SchemeType
    };
    store.Clarifications.Add(t);
    store.ClarificationContents[t.TicketNo] = new ClarificationContent { ClarificationID = id, Query = b.Query.Trim(), QueryFormat = DataFormat.PlainText };
    Console.WriteLine($"[ask] {u.Email} submitted {t.TicketNo}");
    return null;
});

Post<TeldaLiaReply>(Ask + "SaveReply", (c, b) =>
{
    var t = Ticket(Auth(c), b.TicketNo);
    var content = store.ClarificationContents[t.TicketNo];
    (content.Reply, content.FormattedReplyHTML, content.ReplyFormat) = (b.Reply, b.FormattedReplyHTML, b.Format);
    return null;
});

Post<TeldaLiaReply>(Ask + "SubmitReply", (c, b) =>
{
    var t = Ticket(Auth(c), b.TicketNo);
    if (t.Status is ClarificationStatus.Rejected or ClarificationStatus.Answered) throw Fail(400, $"Query {t.TicketNo} is already closed");
    if (string.IsNullOrWhiteSpace(b.Reply) && string.IsNullOrWhiteSpace(b.FormattedReplyHTML)) throw Fail(400, "The reply is empty");
    var content = store.ClarificationContents[t.TicketNo];
    (content.Reply, content.FormattedReplyHTML, content.ReplyFormat) = (b.Reply, b.FormattedReplyHTML, b.Format);
    t.Status = ClarificationStatus.Answered;
    t.ReplyDate = DateTime.UtcNow;
    Console.WriteLine($"[mail] to {t.CustomerEmail}: your query {t.TicketNo} has been answered");
    return null;
});

Post<TeldaLiaRejectReply>(Ask + "RejectReply", (c, b) =>
{
    var t = Ticket(Auth(c), b.TicketNo);
    if (t.Status == ClarificationStatus.Answered) throw Fail(400, $"Query {t.TicketNo} is already answered");
    t.Status = ClarificationStatus.Rejected;
    t.Remarks = b.Reason;
    return null;
});

Post<TeldaLiaAssign>(Ask + "AssignQuery", (c, b) =>
{
    var t = Ticket(Auth(c), b.TicketNo);
    if (string.IsNullOrWhiteSpace(b.Name)) throw Fail(400, "Whom is the query assigned to?");
    t.Assignedto = b.Name;
    t.Status = ClarificationStatus.AssignedForReply;
    return null;
});

Get(Ask + "IsServiceAvailable", c => (true, $"{Base(c)}/content/pages/asktaltevo"));
Get(Ask + "GetContent", c =>
{
    var u = Auth(c);
    var t = Ticket(u, Q(c, "ticketNo"));
    return store.ClarificationContents[t.TicketNo];
});

Get(Ask + "ApproveQuery", c =>
{
    var t = Ticket(Auth(c), Q(c, "ticketNo"));
    if (t.Status != ClarificationStatus.PendingApproval) throw Fail(400, $"Query {t.TicketNo} is not pending approval");
    var subject = seed.Subjects.FirstOrDefault(s => s.ID == QL(c, "subjectID")) ?? throw Fail(404, "Unknown subject");
    (t.SubjectID, t.Subject, t.Status) = (subject.ID, subject.Name, ClarificationStatus.ApprovedForReply);
    t.DurationHours = double.TryParse(Q(c, "duration", false), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var days) ? days * 24 : 24;
    t.Expiry = DateTime.UtcNow.AddHours(t.DurationHours.Value);
    return null;
});

Get(Ask + "UpdateSubject", c =>
{
    var t = Ticket(Auth(c), Q(c, "ticketNo"));
    var subject = seed.Subjects.FirstOrDefault(s => s.ID == QL(c, "subjectID")) ?? throw Fail(404, "Unknown subject");
    (t.SubjectID, t.Subject) = (subject.ID, subject.Name);
    return null;
});

// ---------------------------------------------------------------- Algolia stand-in: /1/indexes/{index}/query

app.MapPost("/1/indexes/{name}/query", async (HttpContext c, string name) =>
{
    var body = JObject.Parse(await new StreamReader(c.Request.Body).ReadToEndAsync());
    if (name != "keywords") return Results.Json(new { message = "Index does not exist", status = 404 }, statusCode: 404);
    var attributes = body["attributesToRetrieve"]?.Type == JTokenType.Array ? body["attributesToRetrieve"].ToObject<List<string>>() : null;
    var result = index.Query((string)body["query"] ?? "", (int?)body["hitsPerPage"] ?? 20, attributes);
    return Results.Text(result.ToString(Formatting.None), "application/json");
});

// ---------------------------------------------------------------- content pages and files

// An item's content, as the app's content processor reads it: encrypted with the user's PassID and UserPass.
app.MapGet("/content/{entity:int}/{pid:long}", (HttpContext c, int entity, long pid) => Reply(() =>
{
    var u = store.FileTokenUser(c.Request.Query["t"]) ?? throw Fail(403, "This link has expired. Please open the item again");
    var item = store.Item((EntityType)entity, pid) ?? throw Fail(404, "This item is not available");
    var key = $"{u.PassID * pid}{System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(u.UserPass))}";
    return Results.Text(Documents.Encrypt(item.Html ?? "", key), "text/plain");
}));

app.MapGet("/content/pages/{name}", (string name) =>
    seed.Pages.TryGetValue(name, out var html) ? Results.Content(Documents.Html(name, html), "text/html") : Results.NotFound());

IResult Pdf(string name, byte[] bytes) => Results.File(bytes, "application/pdf", name);

app.MapGet("/files/download/{id:long}/{secret}.pdf", (long id, string secret) => Reply(() =>
{
    var d = store.Downloads.FirstOrDefault(x => x.ID == id && x.URL.EndsWith($"/{id}/{secret}.pdf")) ?? throw Fail(404, "Download not found");
    var item = store.Item((EntityType)d.EntityType, d.PID);
    var text = Regex.Replace(item?.Html ?? "", "<[^>]+>", "\n").Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
    return Pdf($"{d.PID}.pdf", Documents.Pdf(d.Title, text.Append($"Prepared for {d.Name} ({d.Email}) on {d.RequestedUTC:dd-MM-yyyy}")));
}));

app.MapGet("/files/free/{id:long}.pdf", (long id) => Reply(() =>
{
    var d = seed.FreeDownloads.FirstOrDefault(x => x.ID == id) ?? throw Fail(404, "Download not found");
    return Pdf(d.FileName, Documents.Pdf(d.Name, new[] { d.Group, $"Updated {d.LastUpdated:dd-MM-yyyy}" }));
}));

app.MapGet("/files/form/{key}.pdf", (string key) => Reply(() =>
{
    var f = seed.Forms.FirstOrDefault(x => x.Key == key) ?? throw Fail(404, "Form not found");
    var ns = System.Xml.Linq.XNamespace.Get("http://www.zenmeto.com/forms/");
    var fields = System.Xml.Linq.XDocument.Parse(f.XmlTemplate).Root.Element(ns + "fields").Elements()
        .Where(e => (string)e.Attribute("private") != "true")
        .Select(e => ((string)e.Attribute("name"), (string)e.Attribute("title") ?? (string)e.Attribute("name"))).ToList();
    return Pdf($"{key}.pdf", Documents.Pdf(f.Title, new[] { "Fill in the fields below." }, fields));
}));

app.MapGet("/files/ebook/{uid}.pdf", (HttpContext c, string uid) => Reply(() =>
{
    var u = store.FileTokenUser(c.Request.Query["t"]) ?? throw Fail(403, "This link has expired. Please open the e-book again");
    var (book, build) = FindBuild(uid);
    if (!CanRead(u, book)) throw Fail(403, "Please buy this e-book, or upgrade your plan, to read it");
    var parts = Enumerable.Range(1, (int)Math.Max(1, build.NoOfPages)).Select(p => $"Part {p} of {book.Detail.ItemClassSlim.Name}, edition {book.Detail.FGEdition}").ToList();
    var pdf = Documents.Book(book.Detail.ItemClassSlim.Name, parts, $"Licensed to {u.Name} ({u.Email})");
    // a secure e-book container, as the app's Hydra reads it: the header as a JSON line, then the PDF encrypted with the build's passphrase
    var header = JsonConvert.SerializeObject(new SEBHeader { Format = "pdf", Title = book.Detail.ItemClassSlim.Name, BuildNumber = build.BuildNumber.ToString(), EBookID = book.Detail.ID ?? 0, Version = build.SEBVersion });
    return Pdf($"{uid}.pdf", System.Text.Encoding.UTF8.GetBytes(header + "\n").Concat(Documents.Encrypt(pdf, build.PassPhrase)).ToArray());
}));

Console.WriteLine($"QRServer: {seed.Subjects.Count} subjects, {seed.OMs.Count} OMs, {seed.CaseLaws.Count} case laws, {seed.Forums.Count} queries, {seed.Rules.Count} rules, {seed.MCQs.Count} MCQs, {seed.Books.Count} books, {seed.EBooks.Count} e-books, {seed.Plans.Count} plans; listening on {urls}");
app.Run();
