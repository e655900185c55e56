/*
 * Tests the plan, access, cart, link and search rules of the QR view models against a local HTTP
 * server. Start runs once, when the static fields are first set up. It picks a free loopback port
 * and runs an HttpListener that answers each request with the JSON held in replies under the URL's
 * last segment. It records the request's path and body in asked and body. It then builds a service
 * provider of DispatchProxy fakes that hands OMService and ShoppingCartService, both aimed at that
 * server, to QR, and initialises QR. SignIn swaps the static session and re-initialises
 * SubscriptionManager, so every test signs in with the plan it checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using CalroVex.Models;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using ObvoRio.Infrastructure;
using ObvoRio.Services;
using ObvoRio.ViewModels;
using OMTypes;
using QRModels.Infrastructure;
using QRModels.Interfaces;
using QRModels.Services;
using QRModels.ViewModels;
using Taltevo.CommonTypes;
using Taltevo.CommonTypes.DataTypes;

namespace QRMobile.Tests;

public partial class QRModelsRuleTests
{
    // The singletons get plugins and session from QR.ServiceProvider; the services call a local server.
    static AppSessionInfoViewModel session;
    /// <summary>
    /// Keyed by the last URL path segment, which is the method name. A missing key makes the server
    /// reply with the JSON null.
    /// </summary>
    static readonly Dictionary<string, object> replies = new();
    /// <summary>
    /// asked holds the path and query of the latest request, and body holds its request body. Tests
    /// read them after awaiting the call that sent it.
    /// </summary>
    static string asked, body;
    /// <summary>
    /// The static initialiser starts the server and QR only once, and every test instance shares
    /// them.
    /// </summary>
    static readonly Task started = Start();

    /// <summary>
    /// Each test instance blocks for up to 30 seconds until Start finishes. Otherwise it fails with
    /// "QR did not start".
    /// </summary>
    public QRModelsRuleTests() => Assert.True(started.Wait(TimeSpan.FromSeconds(30)), "QR did not start");

    static async Task Start()
    {
        // Binding to port 0 lets the system choose a free port. The listener is then stopped so
        // that HttpListener can take that port.
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        var api = $"http://127.0.0.1:{((IPEndPoint)free.LocalEndpoint).Port}/";
        free.Stop();
        var server = new HttpListener { Prefixes = { api } };
        server.Start();
        // The background loop serves one request at a time and never ends.
        _ = Task.Run(async () =>
        {
            while (true)
            {
                var c = await server.GetContextAsync();
                (asked, body) = (c.Request.Url.PathAndQuery, new StreamReader(c.Request.InputStream).ReadToEnd());
                // Segments leave out the query. For "/om/GetRuleInfo?ruleKey=SEC%7C12" the last
                // segment is "GetRuleInfo".
                replies.TryGetValue(c.Request.Url.Segments.Last(), out var reply);
                // Disposing the writer closes the response stream, which ends the reply.
                using var w = new StreamWriter(c.Response.OutputStream);
                w.Write(JsonConvert.SerializeObject(reply));
            }
        });
        // Both services get the server's base URL. Their other constructor arguments are null.
        var (oms, shop) = (new OMService(null, null, null, null, api), new ShoppingCartService(null, null, null, null, api));
        // Property getters reach the fake by their compiled names, such as "get_OMS". Any other
        // member falls back to Fake's defaults.
        var services = Fake.Of<IDataServices>((m, a) => m == "get_OMS" ? oms : m == "get_ShoppingCart" ? shop : null);
        // AESDecrypt returns its first argument unchanged.
        var crypto = Fake.Of<ICrypto>((m, a) => m == "AESDecrypt" ? a[0] : null);
        var plugins = Fake.Of<IQRPlugins>((m, a) => m == "get_Services" ? services : m == "get_Crypto" ? crypto : null);
        // The lambda reads the static session at call time, so a later SignIn is seen without
        // rebuilding the provider.
        var sessions = Fake.Of<ISessionManager>((m, a) => m == "get_Session" ? session : m == "get_AccountInfo" ? session.AccountInfo : null);
        // QR is registered as a singleton that depends on the fake plugins and sessions in this
        // provider.
        QR.ServiceProvider = new ServiceCollection().AddSingleton(plugins).AddSingleton(sessions).AddSingleton<QR>().BuildServiceProvider();
        // Gives Initialize a signed-in session with an empty plan.
        SignIn(3, new());
        // GetSubjects is answered with one subject, ID 3.
        replies["GetSubjects"] = new[] { new SubjectInfo { ID = 3, Name = "Pay" } };
        await QR.Instance.Initialize();
        while (!QR.Instance.IsInitialized) await Task.Delay(10);
    }

    /// <summary>
    /// The plan checks below read this new session through the sessions fake, and
    /// SubscriptionManager is re-initialised for it.
    /// </summary>
    static void SignIn(short scheme, SchemeAccessControl plan)
    {
        // Going by the assertions, scheme 4 is the trial plan, 1 is Basic, and 3 is neither.
        var model = new AppSessionInfoModel { Account = new(), Subscription = new() { SchemeTypeNew = scheme, AccessControl = plan } };
        session = new AppSessionInfoViewModel(model) { AccountInfo = new(null, null) };
        SubscriptionManager.Instance.Initialize();
    }

    [Fact]
    public void Plan_decides_trial_basic_and_the_access_each_content_uses()
    {
        // Only subject 7 has its own grant. RuleAccess itself leaves IsEnabled unset.
        var plan = new SchemeAccessControl { ActsAccess = new(), CLAccess = new(), RuleAccess = new() { Subjects = new[] { new SubjectFeatureAccess { ID = 7, Access = new() { IsEnabled = true } } } } };
        SignIn(4, plan);
        Assert.Equal((true, "You are on a Trial Plan"), (QR.Instance.IsTrialOrBasicPlan, QR.Instance.SubscriptionMessage));
        SignIn(1, plan);
        Assert.Equal((true, "You are on Basic Plan"), (QR.Instance.IsTrialOrBasicPlan, QR.Instance.SubscriptionMessage));
        SignIn(3, plan);
        Assert.False(QR.Instance.IsTrialOrBasicPlan);
        var sm = SubscriptionManager.Instance;
        // Acts are rules of type ActUpdate, and they get the plan's ActsAccess object itself, not
        // a copy.
        Assert.Same(plan.ActsAccess, sm.GetContentAccessDetail(EntityType.Rule, RuleType.ActUpdate));
        Assert.Same(plan.CLAccess, sm.GetContentAccessDetail(EntityType.CaseLaw));
        Assert.True(sm.GetContentAccessDetail(EntityType.QRConsumerUpdate).IsEnabled); // open on any plan
        // Subject 8 has no grant of its own, so it falls back to the plan's RuleAccess and is
        // refused.
        bool Subject(short id) => new FeatureAccessManager().HasAccess(new SubjectInfoViewModel(new() { ID = id }), EntityType.Rule, RuleType.Rule);
        Assert.True(Subject(7)); // its own grant overrides the plan's
        Assert.False(Subject(8));
    }

    [Fact]
    public void Cloudbook_opens_in_plan_by_purchase_or_by_magazine_licence()
    {
        (bool open, bool upgrade, string) Check(string code, EBookBuildInfo build) =>
            SubscriptionManager.Instance.CanAccessCloudbook(new EBookViewModel(new EBook { Detail = new() { ItemCode = code } }), build);
        SchemeAccessControl Cloudbooks(FeatureAccessDetail access) => new() { CloudbooksAccess = access };
        var bought = new EBookBuildInfo { IsAccessible = true };
        SignIn(4, Cloudbooks(new()));
        // On the trial plan even a bought book stays closed, and the second flag asks for an
        // upgrade.
        Assert.True(Check("B1", bought) is (false, true, _));
        SignIn(3, Cloudbooks(new() { IsEnabled = true, InPlanAccess = true }));
        // InPlanAccess opens the book without any build info.
        Assert.True(Check("B1", null).open);
        SignIn(3, Cloudbooks(new() { IsEnabled = true }));
        // Without InPlanAccess, only a build marked IsAccessible opens the book. An empty build
        // does not.
        Assert.Equal((true, false), (Check("B1", bought).open, Check("B1", new EBookBuildInfo()).open));
        // The magazine window runs from a day before now to a day after. An enabled licence with
        // it opens the book even with a null build.
        var now = new MagSubscription { StartDate = DateTime.UtcNow.AddDays(-1), EndDate = DateTime.UtcNow.AddDays(1) };
        session.Model.Licences.Add(new LicenceInfo { IsEnabled = true, AccessControl = Cloudbooks(new() { IsEnabled = true, MagSubscription = now }) });
        Assert.True(Check("B1", null).open);
    }

    [Fact]
    public void Content_view_is_refused_past_the_plans_view_count_or_date_window()
    {
        // The plan allows 2 views, and by the cases below it allows items between 30 and 365 days
        // old.
        SignIn(4, new() { OMAccess = new() { IsEnabled = true, Times = 2, Days = 30, EDays = 365 } });
        OMInfoViewModel OM(int daysOld, int views) =>
            new(new OMInfo { PID = daysOld, SubjectID = 3, OM = new() { Dated = DateTime.UtcNow.AddDays(-daysOld) } }) { ViewCount = views };
        // An item 40 days old with 1 view is inside the window and under the count, so no
        // exception is thrown.
        OM(40, 1).CheckAccess();
        // 3 views is more than Times = 2.
        Assert.Throws<FeatureViewCountExceededException>(() => OM(40, 3).CheckAccess());
        // 10 days is younger than Days = 30, and 400 is older than EDays = 365. Both fall outside
        // the window.
        Assert.Throws<FeatureAccessDateWindowException>(() => OM(10, 0).CheckAccess());
        Assert.Throws<FeatureAccessDateWindowException>(() => OM(400, 0).CheckAccess());
    }

    [Fact]
    public async Task Cart_recalculates_with_the_coupon_and_refuses_payment_on_an_invalid_one()
    {
        SignIn(3, new());
        CartSummary Summary(decimal total, CouponStatus coupon) => new()
        {
            CartItems = new List<CartItem> { new() { Item = new() { ID = 7 }, Quantity = 2 } },
            Payment = new() { TotalDiscount = total - 200m, TotalAmount = total },
            Coupon = new() { Status = coupon }
        };
        // The coupon code goes out in the recalculation request.
        var cart = new CartSummaryViewModel(new(), Summary(200m, CouponStatus.NotApplicable)) { CouponCode = "BAD" };
        // The server's reply is picked by the "Summary" segment.
        replies["Summary"] = Summary(200m, CouponStatus.Invalid);
        await cart.ReCalcSummary();
        Assert.Contains("\"CouponCode\":\"BAD\"", body);
        // An Invalid status gives the message "Invalid Coupon Code" and blocks payment.
        Assert.Equal(("Invalid Coupon Code", false), (cart.CartError, cart.CanPay));
        cart.CouponCode = "TEN";
        replies["Summary"] = Summary(180m, CouponStatus.Accepted);
        await cart.ReCalcSummary();
        // The server's summary replaces the model, so the total becomes 180.
        Assert.Equal((true, 180m), (cart.CanPay, cart.Model.Payment.TotalAmount));
    }

    [Fact]
    public async Task Content_link_is_read_into_the_entity_it_names()
    {
        // Open sets the reply for the method, then parses the link and returns the one content it
        // yields.
        async Task<IContent> Open(string link, string method, object reply)
        {
            replies[method] = reply;
            return (await new ContentProcessor().GetContent(new Uri(link))).Single();
        }
        // The custom-scheme link carries SEC|12. The request sends it escaped as %7C, and the
        // result is an act.
        Assert.IsType<ActInfoViewModel>(await Open("garvivik://view/rule/SEC%7C12", "GetRuleInfo", new RuleInfo { RuleKey = "SEC|12" }));
        Assert.Equal("/om/GetRuleInfo?ruleKey=SEC%7C12", asked);
        // With a web getdata link and key R|3, the same method yields a RuleInfoViewModel instead.
        Assert.IsType<RuleInfoViewModel>(await Open("https://www.rulesdesk.example/getdata/rule/R%7C3", "GetRuleInfo", new RuleInfo { RuleKey = "R|3" }));
        Assert.IsType<OMInfoViewModel>(await Open("https://www.rulesdesk.example/getdata/om/42", "GetOMbyPID", new OMInfo()));
        Assert.Equal("/om/GetOMbyPID?pid=42", asked);
        // data-clkey=CL%237 decodes to "CL#7", and the request sends it as CL|7 (CL%7C7).
        Assert.IsType<CaseLawInfoViewModel>(await Open("https://rulesdesk.example/GetData?search-cl-key=&data-clkey=CL%237", "GetCaseLawsForKey", new[] { new CaseLawItemDetail() }));
        Assert.Equal("/om/GetCaseLawsForKey?clKey=CL%7C7", asked);
    }

    [Fact]
    public async Task Search_pages_while_a_page_comes_back_full()
    {
        SignIn(3, new());
        // The customer code goes out in the search body.
        session.AccountInfo.CustomerCode = "SP7";
        Types.SearchResult<QRTypes.OrderInfo> Orders(int n) => new() { Result = Enumerable.Range(1, n).Select(i => new QRTypes.OrderInfo { Code = "O" + i }).ToList() };
        var orders = new OrderSearchVM();
        // A page of 20 counts as full, so more pages may follow.
        replies["SearchOrders"] = Orders(20);
        // The command runs asynchronously, so the loop waits for 20 items and for IsBusy to clear.
        orders.SearchCommand.Execute(null);
        while (orders.Items.Count < 20 || orders.IsBusy) await Task.Delay(10);
        Assert.Contains("\"CustomerCode\":\"SP7\"", body);
        replies["SearchOrders"] = Orders(5);
        // The next page asks for PageIndex 2. Its 5 items bring the total to 25, and being short
        // it ends paging.
        await orders.LoadMore();
        Assert.Contains("\"PageIndex\":2", body);
        Assert.Equal(25, orders.Items.Count);
        await orders.LoadMore(); // the short page was the last
        Assert.Equal(25, orders.Items.Count);
    }

    // Answers what it is told to; otherwise null, a default value, a completed task or another fake.
    public class Fake : DispatchProxy
    {
        /// <summary>
        /// Gets the method name and the arguments. A null result falls through to the defaults.
        /// </summary>
        Func<string, object[], object> answer;

        public static T Of<T>(Func<string, object[], object> answer)
        {
            // Create builds a proxy type derived from Fake that implements T. It is cast through
            // object to set its answer.
            var fake = Create<T, Fake>();
            ((Fake)(object)fake).answer = answer;
            return fake;
        }

        /// <summary>
        /// Task gets a completed task, an interface gets a new Fake with no answer, and a non-void
        /// value type gets its default. Task&lt;T&gt; and classes get null.
        /// </summary>
        protected override object Invoke(MethodInfo method, object[] args)
        {
            var t = method.ReturnType;
            return answer?.Invoke(method.Name, args) ?? (t == typeof(Task) ? Task.CompletedTask : t.IsInterface ? Create(t, typeof(Fake))
                : t.IsValueType && t != typeof(void) ? Activator.CreateInstance(t) : null);
        }
    }
}
