/*
 * Turns a content item or an in-app link into a styled HTML page or a PDF stream. Parse reads a
 * link into a dictionary of data attributes, either by decrypting the identifier after an
 * entity-specific prefix or by splitting a query string. GetContent maps those keys to service
 * lookups that return view models. GetStream takes a view model, uses cached text unless
 * highlighting is requested, and passes the text through Process, which decrypts it, rewrites
 * anchors, wraps tables, highlights words and wraps everything in the page template. The output
 * format and style options are fixed at construction and read by every conversion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web; 
using System.IO;
using Plugins;
using Utilities;
using ObvoRio.ViewModels;
using Mobile.Models;
using HtmlAgilityPack;
using System.Threading.Tasks;
using OMTypes;
using System.Text;
using Fizzler.Systems.HtmlAgilityPack;
using Properties = QRModels.Properties;


namespace ObvoRio.Infrastructure
{
    public class ContentProcessor : BaseViewModel
    {
        /// <summary>
        /// Supplies the font size, style and color classes that Process and the static ProcessHtml
        /// put on the body tag; never null after construction.
        /// </summary>
        QRModels.ViewModels.ContentStyleOptions options { get; set; }
        QRModels.ViewModels.PDFConversionOptions pdfOptions { get; set; }
        /// <summary>
        /// When PDF, GetStream converts the finished page through ToPDF; otherwise it returns the
        /// page as UTF-8 bytes.
        /// </summary>
        private StreamFormat Format { get; set; }

       /// <summary>
       /// Prefixes recognised by Parse, tried in this order against the lowercased absolute URI, so
       /// they only ever match if written in lowercase. Entries with an entity type expect one
       /// encrypted identifier after the prefix, while entries with null expect a plain query
       /// string.
       /// </summary>
       private readonly (string, EntityType?)[] RegisteredUris = new (string, EntityType?)[] {
            ("https://www.rulesdesk.example/getdata/om/", EntityType.OM),
            ("https://www.rulesdesk.example/getdata/readersforum/", EntityType.ReadersForum),
            ("https://www.rulesdesk.example/getdata/caselaw/", EntityType.CaseLaw),
            ("https://www.rulesdesk.example/getdata/rule/", EntityType.Rule),
            ("https://www.rulesdesk.example/getdata?", null),
            ("http://www.rulesdesk.example/getdata?", null),
            ("http://rulesdesk.example/getdata?", null),
            ("https://rulesdesk.example/getdata?", null),
            ("garvivik://view/om/", EntityType.OM),
            ("garvivik://view/readersforum/", EntityType.ReadersForum),
            ("garvivik://view/caselaw/", EntityType.CaseLaw),
           ("garvivik://view/rule/", EntityType.Rule) };

       /// <summary>
       /// Null option objects are replaced with default instances, so later code reads their
       /// members without null checks.
       /// </summary>
       public ContentProcessor(StreamFormat format = StreamFormat.PDF, QRModels.ViewModels.ContentStyleOptions options = null, QRModels.ViewModels.PDFConversionOptions pdfOptions = null)
        {
            Format = format;
            this.options = options ?? new QRModels.ViewModels.ContentStyleOptions();
            this.pdfOptions = pdfOptions ?? new QRModels.ViewModels.PDFConversionOptions();
        }

        /// <summary>
        /// The prefix is found on a lowercased copy of the URI, but the remainder after it is cut
        /// from the original-case text. If no prefix matches, FirstOrDefault yields a tuple whose
        /// Item1 is null, and the Substring step throws. For example, with a rule prefix the
        /// remainder is decrypted and returned as a one-entry dictionary keyed data-rule-key.
        /// </summary>
        private IDictionary<string, string> Parse(Uri uri)
        {
            string url = uri.AbsoluteUri;
            var uriPart = RegisteredUris.FirstOrDefault(u => uri.AbsoluteUri.ToLower().StartsWith(u.Item1));
            url = url.Substring(uriPart.Item1.Length);
            // Query-string forms are split into key/value pairs instead of being decrypted.
            if(uriPart.Item2 == null)
            {
                return SplitUri(url.UrlDecode());
            }
            //decrypt and store
            try
            {
                // If decryption throws, the exception is discarded and the remainder is used as a
                // plain URL-encoded identifier.
                url = Crypto.AESDecrypt(url).UrlDecode();
            }catch(Exception ex)
            {
                url = url.UrlDecode();
            }
            
            var type = uriPart.Item2;
            // Item2 is non-null here, so the default arm only catches entity types not listed and
            // maps them to the OM key.
            string name = type switch
            {
                EntityType.OM => "data-om-id",
                EntityType.ReadersForum => "data-rf-id",
                EntityType.CaseLaw => "data-cl-id",
                EntityType.Rule => "data-rule-key",
                _ => "data-om-id"
            };

            // Only one key is set, so GetContent takes the branch for that data-*-id key.
            var dictUrl = new Dictionary<string, string>
            {
                [name] = url
            };
            return dictUrl;
        }

        /// <summary>
        /// Every key that GetContent may read is seeded with a default, so lookups such as
        /// data-subject or data-even-number don't throw for links that omit them, and the flags
        /// start as "false" so bool.Parse succeeds. Example: "data-omkey=A#1&amp;Search-OM-Key="
        /// gives data-omkey "A|1" and adds search-om-key with an empty value.
        /// </summary>
        private IDictionary<string, string> SplitUri(string uri)
        {
            var parts = HttpUtility.UrlDecode(uri).Split('&');
            var dict = new Dictionary<string, string>()
            {
                { "data-omkey", "" },
                { "data-rule-key", "" },
                { "data-clkey", "" },
                { "data-rfkey", "" },
                { "data-clause", "" },
                { "data-year", "" },
                { "data-is-annual", "false" },
                { "data-index", "" },
                {"data-subject","" },
               {"data-even-number","false" },
                {"isgsr","false" },
            };
            foreach (var p in parts)
            {
                // A pair whose value holds another '=' splits into more than two pieces and is
                // dropped, as is a bare key with no '='.
                if (p.Split('=').Length == 2)
                {
                    // Keys are lowercased to match the seeded names; '#' in values becomes '|'.
                    var key = p.Split('=')[0].ToLower();
                    var value = p.Split('=')[1].Replace("#", "|");

                    // A later duplicate overwrites an earlier value or a seeded default.
                    if (!dict.ContainsKey(key))
                    {
                        dict.Add(key, value);
                    }
                    else
                    {
                        dict[key] = value;
                    }
                }
            }
            return dict;
        }


        /// <summary>
        /// Cached text is only used when wordsToHilight is null, so a highlight request always
        /// fetches fresh content. On a cache hit, access is checked and metadata refreshed before
        /// processing. On a miss, the content is fetched with the requested action, handed to the
        /// cache in the background, and then processed. Either way the result is a PDF when Format
        /// is PDF, otherwise a MemoryStream of the page's UTF-8 bytes.
        /// </summary>
        public async Task<Stream> GetStream(IContent contentvm, ContentAction action = ContentAction.View, System.Collections.Generic.IList<string> wordsToHilight = null)
        {
            bool decrypt;
            if(wordsToHilight == null) { 
                var (data, decrypt2) = await QR.Instance.Plugins.ContentCache.GetContent(contentvm, StreamFormat.PDF);
                decrypt = decrypt2;
                if (data?.Length > 0) // the cache answers an empty array when it holds nothing
                {
                    contentvm.CheckAccess(action, true);
                    await contentvm.RefreshMetaData();

                    // The view model's PID is the id that Process uses in the decryption key, in
                    // the same role as the pid returned by GetContent on the uncached path.
                    var processedData = await Process(contentvm, contentvm.PID, Encoding.UTF8.GetString(data), decrypt, wordsToHilight);

                    if (Format == StreamFormat.PDF)
                    {
                        return await ToPDF(contentvm, processedData);
                    }
                    return new MemoryStream(Encoding.UTF8.GetBytes(processedData));
                }
            }
            var content = string.Empty;
            long pid;
            (content, pid, decrypt) = await contentvm.GetContent(action);
            // The store runs on another task and is not awaited, so it does not delay the display.
            // The cache gets the unprocessed text along with its decrypt flag, which is what the
            // hit path reads back and hands to Process.
            await Task.Factory.StartNew(async () => await ContentCache.StoreContent(contentvm, Encoding.UTF8.GetBytes(content), decrypt));

            content = await Process(contentvm, pid, content, decrypt, wordsToHilight);
            if(Format == StreamFormat.PDF)
            {
                return await ToPDF(contentvm, content);
            }
            var stream = new MemoryStream(Encoding.UTF8.GetBytes(content));
            stream.Seek(0, SeekOrigin.Begin);
            return stream;
        }

        /// <summary>
        /// Runs the HTML-to-PDF conversion on a worker task with the pdfOptions chosen at
        /// construction; contentvm is not used.
        /// </summary>
        private async Task<MemoryStream> ToPDF(IContent contentvm, string content)
        {
            return await Task.Factory.StartNew(() => Plugins.DocumentExport.HtmlToPdf(content, pdfOptions));
        }

       

        /// <summary>
        /// Keys are checked in a fixed order and only the first matching branch runs. A non-empty
        /// rule key wins over all others, and an empty list is returned when nothing matches or the
        /// rule is not found. search-* keys act as flags taken from anchor attributes, and the
        /// value comes from the matching data-* key. For example, search-cl-key with data-clkey=X
        /// looks up case laws for X.
        /// </summary>
        public async Task<IList<IContent>> GetContent(Uri url)
        {
            var param = Parse(url);
            IList<IContent> result = new List<IContent>();

            // Dictionaries from SplitUri always contain data-rule-key, so for query-string links
            // this test passes and only the non-empty check below decides.
            if (param.ContainsKey("data-rule-key") || param.ContainsKey("search-rule-key"))
            {
                if (!string.IsNullOrEmpty(param["data-rule-key"]))
                {
                    var ruleKey = param["data-rule-key"];
                    var rule = await Services.OMS.GetRuleInfo(ruleKey);
                    if (rule == null) return result;
                    RuleInfoViewModel r;
                    // Keys starting with SEC| or ART| get the act view model; the '|' may come
                    // from a '#' that SplitUri converted.
                    if (rule.RuleKey.StartsWith("SEC|") || rule.RuleKey.StartsWith("ART|"))
                    {
                        r = new ActInfoViewModel(rule);
                    }
                    else
                    {
                        r = new RuleInfoViewModel(rule);
                    }
                    result = new[] { r };
                    return result;
                }
            }
            // For query-string links, search-om-key alone takes this branch, even when data-omkey
            // is empty.
            if (param.ContainsKey("search-om-key") || (param.ContainsKey("data-omkey") && !string.IsNullOrEmpty(param["data-omkey"])))
            {
                var oms = await Services.OMS.GetOMListForOMKey2(param["data-omkey"], param["data-subject"], bool.Parse(param["data-even-number"]), bool.Parse(param["isgsr"]));
                result = oms.Select(o => new OMInfoViewModel(o)).ToList<IContent>();
            }
            else if (param.ContainsKey("search-om-index"))
            {
                // Index and year must parse as short; the empty seeded defaults make short.Parse
                // throw when a link omits them.
                var oms = await Services.OMS.GetOMForIndex(short.Parse(param["data-index"]), short.Parse(param["data-year"]), bool.Parse(param["data-is-annual"]));
                result = oms.Select(o => new OMInfoViewModel(o)).ToList<IContent>();
            }
            else if (param.ContainsKey("data-om-id"))
            {
                // Reached by encrypted OM links, whose decrypted value must parse as a long PID.
                var om = await Services.OMS.GetOMbyPID(long.Parse(param["data-om-id"]));
                result.Add(new OMInfoViewModel(om));
            }
            else if (param.ContainsKey("search-cl-key"))
            {
                var cls = await Services.OMS.GetCaseLawsForKey(param["data-clkey"]);
                result = cls.Select(o => new CaseLawInfoViewModel(o)).ToList<IContent>();
            }
            else if (param.ContainsKey("data-cl-id"))
            {
                var cl = await Services.OMS.GetCLbyPID(long.Parse(param["data-cl-id"]));
                result.Add(new CaseLawInfoViewModel(cl));
            }
            else if (param.ContainsKey("search-rf-key"))
            {
                // The reader-forum search link carries a PID in data-rfkey, as the query rows
                // built in Process do.
                var rf = await Services.OMS.GetRFbyPID(long.Parse(param["data-rfkey"]));
                result = new List<IContent>() { new ForumInfoViewModel(rf) };
            }
            else if (param.ContainsKey("data-rf-id"))
            {
                var rf = await Services.OMS.GetRFbyPID(long.Parse(param["data-rf-id"]));
                result.Add(new ForumInfoViewModel(rf));
            }
            return result;
        }

        /// <summary>
        /// Resolves the link and streams the first view model found; an empty result makes First
        /// throw.
        /// </summary>
        public async Task<Stream> GetStream(Uri url, ContentAction action = ContentAction.View)
        {
            var content = await GetContent(url);
            return await GetStream(content.First());
        }

        /// <summary>
        /// Builds the full page: optional decryption, then link rewriting and highlighting through
        /// ProcessHtml, a table of related queries, the footer and the find script, all inside the
        /// head and style template.
        /// </summary>
        async Task<string> Process(IContent vm, long id, string content, bool decrypt = true, System.Collections.Generic.IList<string> highlightWords = null)
        {
            var decrypted = content;
            if (decrypt)
            {
                // The key joins the product of the session's PassID and the content id with the
                // base64-decoded UserPass. For example, PassID 3 and id 10 give a key that starts
                // with "30".
                var key = string.Format("{0}{1}", SessionManager.Instance.Session.Model.PassID * id, SessionManager.Instance.Session.Model.UserPass.FromBase64());
                decrypted = Crypto.SSLDecrypt2(content, key);
            }

            decrypted = await ProcessHtml(vm, decrypted, highlightWords);

            var queries = await vm.GetRelatedQueries();
            var divQueries = string.Empty;
            var rows = new StringBuilder();
            // Queries go in descending Dated order, and each title is cut to 100 characters and
            // HTML-encoded. Each link carries search-rf-key and data-rfkey, so RefactorAnchorTags
            // turns it into a query-string href that GetContent later resolves to that forum
            // entry.
            foreach (var q in queries.OrderByDescending(q=>q.Dated))
            {
                var link = $"<span style='font-size:1.5em'><a style='font-size:1em' search-rf-key='' data-rfkey='{q.PID}'>{HttpUtility.HtmlEncode(q.ContentTitle.TruncateEx(100))}</a> asked {q.DaysAgo}</span>";
                rows.Append("<tr><td>" + link + "</td></tr>");
            }

            // The queries section is added only when there is at least one query; its template's
            // {queryrows} placeholder takes the rows.
            if (queries.Any())
            {
                divQueries = Properties.Resources.queries.Replace("{queryrows}", rows.ToString());
                var _doc = new HtmlDocument();
                _doc.LoadHtml(divQueries);
                RefactorAnchorTags(_doc);
                divQueries = _doc.DocumentNode.OuterHtml;
            }

            var style = Properties.Resources.om;
            // Unlike the static ProcessHtml, this path always puts the asset path into the head.
            var head = Properties.Resources.fonts + Environment.NewLine + Properties.Resources.head.Replace("{asset_path}", QR.Instance.Plugins.FilePathProvider.GetAssetPath());
            var findScript = Properties.Resources.findscript;
            var footer = "<br/><hr/><br/><div style='text-align:center; margin:0 auto;font-size:0.6em'><i>Curated by Brivetro Publishers (P) Ltd</i></div>" +
                "<div style='text-align:center; margin:0 auto;font-size:0.6em'><i>Last Updated : {updatedDate}</i></div><br/><br/>";
            footer = footer.Replace("{updatedDate}", vm.LastUpdated.ToString("dd-MMM-yyyy"));
            // The body classes come from the style options, joined by single spaces.
            return "<html><head><style>" + head + style + "</style></head><body class='" + options.fontSize + " " + options.styleClass + " " + options.colorClass + "'>" + decrypted + divQueries + footer + findScript + "</body></html>";
        }


        /// <summary>
        /// Wraps arbitrary HTML in the same page template without decryption, link rewriting or
        /// highlighting, and gives tables borders and a container. The footer and find script are
        /// optional, and {asset_path} is only filled in when includebg is set.
        /// </summary>
        public static string ProcessHtml(string html, QRModels.ViewModels.ContentStyleOptions options, bool addFooter = false, bool addFindScript = false, bool includebg=false)
        {
            var htmlDoc = new HtmlAgilityPack.HtmlDocument();
            htmlDoc.LoadHtml(html);
            processTables(htmlDoc, true);
            var style = Properties.Resources.om;
            var head = Properties.Resources.fonts + Environment.NewLine + (includebg ? Properties.Resources.head.Replace("{asset_path}", QR.Instance.Plugins.FilePathProvider.GetAssetPath()) : Properties.Resources.head);
            var findScript = addFindScript ? Properties.Resources.findscript : string.Empty;
            var footer = addFooter ? "<br/><hr/><br/><div style='text-align:center; margin:0 auto;font-size:0.6em'><i>Curated by Brivetro Publishers (P) Ltd</i></div>" +
                "<div style='text-align:center; margin:0 auto;font-size:0.6em'><i>Last Updated : {updatedDate}</i></div><br/><br/>" : string.Empty;
            return "<html><head><style>" + head + style + "</style></head><body class='" + options.fontSize + " " + options.styleClass + " " + options.colorClass + "'>" + htmlDoc.DocumentNode.OuterHtml + footer + findScript + "</body></html>";
        }

        /// <summary>
        /// Every anchor ends up with an href and loses any target. An anchor whose href is empty or
        /// javascript:void(0) gets either the given url or a query-string link built from all its
        /// other attributes, so those attributes reach SplitUri when the link is tapped. Example:
        /// &lt;a search-cl-key='' data-clkey='K'&gt; gets an href ending in
        /// ?search-cl-key=&amp;data-clkey=K after the trailing '&amp;' is trimmed. Each href then
        /// has &amp;amp; turned back into '&amp;' and, if replacePipeWith is set, every '|'
        /// replaced.
        /// </summary>
        public static void RefactorAnchorTags(HtmlDocument doc, string url = null, string replacePipeWith = null)
        {
            foreach (var anchor in doc.DocumentNode.Descendants().Where(d => d.Name.ToLower() == "a"))
            {
                // A new builder per anchor keeps one link's attributes out of the next.
                var urlBuilder = new StringBuilder($"https://rulesdesk.example/GetData?");
                //Add href tags if not present
                if (!anchor.Attributes.Contains("href")) { anchor.Attributes.Add("href", ""); }

                //Remove target attributes if preset;
                if (anchor.Attributes.Contains("target")) { anchor.Attributes.Remove("target"); }

                var hrefAttribute = anchor.Attributes["href"];
                if (hrefAttribute.Value == "javascript:void(0)") hrefAttribute.Value = string.Empty;
                if (string.IsNullOrEmpty(hrefAttribute.Value))
                {
                    foreach (var a in anchor.Attributes.Where(a => a.Name != "href"))
                    {
                        urlBuilder.Append(a.Name + "=" + a.Value + "&");
                    }
                    hrefAttribute.Value = url ?? urlBuilder.ToString().Trim('&');
                }
                
                hrefAttribute.Value = hrefAttribute.Value.Replace("&amp;", "&");
                if(replacePipeWith!=null)
                {
                    hrefAttribute.Value =   hrefAttribute.Value.Replace("|", replacePipeWith);
                }
            }
        }

        /// <summary>
        /// Rewrites links, adds a heading when the content has no title of its own, wraps tables,
        /// marks each thead as a table-header-group, and wraps matches of highlightWords in
        /// &lt;hl&gt; tags.
        /// </summary>
        async Task<string> ProcessHtml(IContent contentVM, string html, System.Collections.Generic.IList<string> highlightWords = null)
        {
            var doc = new HtmlDocument();
            doc.LoadHtml(html);
            RefactorAnchorTags(doc);
            if (!contentVM.ContentHasTitle)
            {
                var node = HtmlAgilityPack.HtmlNode.CreateNode("<div class='heading'>" + contentVM.ContentHeading + "</div>");
                // The heading goes before the first top-level node; an empty document has no first
                // child, so First throws.
                doc.DocumentNode.InsertBefore(node, doc.DocumentNode.Children().First());
            }
            processTables(doc);
            foreach (var node in doc.DocumentNode.Descendants().Where(d => d.Name.ToLower() == "thead"))
            {
                if (node.Attributes.Contains("style"))
                {
                    // The new rule is appended after the existing style text, so its display value
                    // overrides any earlier one in the same attribute.
                    node.Attributes["style"].Value += ";display: table-header-group";
                }
                else
                {
                    node.Attributes.Add("style", "display: table-header-group");
                }
            }
            if(highlightWords != null)
            {
                // Text inside script and style is skipped, and ToList snapshots the nodes before
                // their text changes.
                foreach (var textNode in doc.DocumentNode.Descendants().OfType<HtmlTextNode>().Where(t => t.ParentNode.Name != "script" && t.ParentNode.Name != "style").ToList())
                {
                var rawHtml = textNode.Text;
                foreach(var word in highlightWords)
                {
                    // Matching ignores case, but the original casing stays inside the tags.
                    // Example: the word "act" in "Act and act" first gives "<hl>Act</hl> and act".
                    // The search then resumes at 0+3+9, past the 9 characters the two tags add,
                    // and ends with "<hl>Act</hl> and <hl>act</hl>".
                    int index = rawHtml.ToLower().IndexOf(word.ToLower(), 0);
                    while (index != -1)
                    {
                        rawHtml = rawHtml.Substring(0, index) + "<hl>" + rawHtml.Substring(index, word.Length) + "</hl>" + rawHtml.Substring(index + word.Length);
                        index = rawHtml.ToLower().IndexOf(word.ToLower(), index+word.Length+9);
                    }
                    
                }
                // The tags sit in the text node's raw text, so they appear as <hl> elements in the
                // document's OuterHtml.
                textNode.Text = rawHtml;
                }

            }
            return doc.DocumentNode.OuterHtml;
        }
        /// <summary>
        /// Logs the table count, optionally adds borders and a full-width class, and then puts each
        /// table inside a div with class table-container. The list is taken before any table moves,
        /// so wrapping does not disturb the enumeration.
        /// </summary>
        static void processTables(HtmlAgilityPack.HtmlDocument doc, bool addBorder=false)
        {
            var tables = doc.DocumentNode.Descendants().Where(d => d.Name == "table").ToList();
            QR.Instance.Logger.Info($"No. of tables = {tables.Count()}");
            foreach (var table in tables)
            {
                if (addBorder)
                {
                    table.Attributes.Add("border", "1");
                    table.Attributes.Add("frame", "box");
                    table.Attributes.Add("rules", "all");
                    table.AddClass("full-width");
                }
                wrapTable(table);
            }
            void wrapTable(HtmlAgilityPack.HtmlNode table)
            {
                var parent = table.ParentNode;
                var div = doc.CreateElement("div");
                div.SetAttributeValue("class", "table-container");
                div.AppendChild(table);
                // The div takes the table's place in the parent, so the table keeps its position
                // in the document.
                parent.ReplaceChild(div, table);
            }

        }
    }
}
