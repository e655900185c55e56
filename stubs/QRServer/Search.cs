// Replacement for the maker's backend (its REST API can't be had): paging, the keyword index that
// stands for the hosted Algolia "keywords" index, and the small PDF and HTML documents it serves.
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OMTypes;
using Types;

namespace QRServer;

public static class Paging
{
    /// <summary>One page of a list, by the criteria's PagingData (PageIndex from 1, FetchCount a page).</summary>
    public static SearchResult<T> Page<T>(IEnumerable<T> items, PageInfo page) where T : class
    {
        var list = items.ToList();
        var size = page?.FetchCount > 0 ? page.FetchCount : 40;
        var index = Math.Max(1, page?.PageIndex ?? 1);
        return new SearchResult<T>
        {
            Result = list.Skip((index - 1) * size).Take(size).ToList(),
            PagingData = new PageInfo(index, size) { TotalItemsCount = list.Count }
        };
    }

    public static bool Matches(string keyword, params string[] fields) =>
        string.IsNullOrWhiteSpace(keyword) ||
        keyword.Split(' ', StringSplitOptions.RemoveEmptyEntries)
            .All(w => fields.Any(f => f?.Contains(w, StringComparison.OrdinalIgnoreCase) == true));
}

/// <summary>
/// The keyword index: one record per word of the content's titles, holding the items whose title has
/// that word. A query matches the records whose keyword starts with one of its words; each hit carries
/// Algolia's _highlightResult for "keyword" and "ItemInfo" (a JSON string of the items, with the
/// query's words in their titles wrapped in &lt;em&gt;).
/// </summary>
public class KeywordIndex
{
    record Entry(string Etype, string Subject, string PID, string Date, string Title);

    static readonly HashSet<string> Unindexed = new() { "the", "and", "for", "with", "from", "into", "under", "its", "are", "was", "not" };
    readonly SortedDictionary<string, List<Entry>> _records = new(StringComparer.Ordinal);

    public KeywordIndex(Store store)
    {
        var s = store.Seed;
        string Abbr(long? id) => s.Subjects.FirstOrDefault(x => x.ID == id)?.Abbr ?? "";
        var entries = new List<Entry>();
        entries.AddRange(s.OMs.Select(o => new Entry(((int)EntityType.OM).ToString(), Abbr(o.SubjectID), o.PID.ToString(), (o.OM?.Dated ?? DateTime.MinValue).ToString("dd-MM-yyyy"), o.Title)));
        entries.AddRange(s.CaseLaws.Select(c => new Entry(((int)EntityType.CaseLaw).ToString(), Abbr(c.SubjectID), c.PID.ToString(), (c.Dated ?? DateTime.MinValue).ToString("dd-MM-yyyy"), c.Title)));
        entries.AddRange(s.Forums.Select(f => new Entry(((int)EntityType.ReadersForum).ToString(), Abbr(f.SubjectID), f.PID.ToString(), (f.Dated ?? f.UpdatedUTC).ToString("dd-MM-yyyy"), f.Title)));
        entries.AddRange(store.LatestRules().Select(r => new Entry(((int)EntityType.Rule).ToString(), Abbr(r.SubjectID), r.PID.ToString(), (r.UpdatedUTC ?? DateTime.MinValue).ToString("dd-MM-yyyy"), r.Title)));
        foreach (var e in entries)
            foreach (var w in Words(e.Title).Distinct())
                if (w.Length >= 3 && !Unindexed.Contains(w))
                    (_records.TryGetValue(w, out var l) ? l : _records[w] = new List<Entry>()).Add(e);
    }

    static IEnumerable<string> Words(string text) =>
        Regex.Matches(text ?? "", @"[\p{L}\p{N}]+").Select(m => m.Value.ToLowerInvariant());

    static string Highlight(string text, IList<string> words) =>
        words.Count == 0 ? text : Regex.Replace(text, @"\b(" + string.Join("|", words.Select(Regex.Escape)) + @")[\p{L}\p{N}]*",
            m => "<em>" + m.Value + "</em>", RegexOptions.IgnoreCase);

    public JObject Query(string query, int hitsPerPage, IList<string> attributes)
    {
        var words = Words(query).Distinct().ToList();
        var seen = new HashSet<(string, string)>();
        var hits = new JArray();
        // Records are matched when any query word is a prefix of their keyword, and every word
        // counts as a prefix. They are then ranked by how many of their items have every query
        // word as a title-word prefix, with the shorter keyword first on a tie. Algolia by default
        // needs all query words and treats only the last one as a prefix, and it ranks by its own
        // criteria, such as typos and proximity.
        var matched = _records
            .Select(r => (r.Key, r.Value, Words: words.Where(w => r.Key.StartsWith(w)).ToList()))
            .Where(r => r.Words.Count > 0)
            .OrderByDescending(r => r.Value.Count(e => words.All(w => Words(e.Title).Any(t => t.StartsWith(w)))))
            .ThenBy(r => r.Key.Length);
        foreach (var (keyword, entries, kwWords) in matched)
        {
            // Each item is reported once, under the first record that holds it.
            var fresh = entries.Where(e => seen.Add((e.Etype, e.PID))).ToList();
            if (fresh.Count == 0) continue;
            var infoWords = words.Where(w => fresh.Any(e => Words(e.Title).Any(t => t.StartsWith(w)))).ToList();
            var infos = fresh.Select(e => e with { Title = Highlight(e.Title, words) }).ToList();
            var hit = new JObject { ["objectID"] = keyword };
            if (attributes == null || attributes.Contains("keyword")) hit["keyword"] = keyword;
            if (attributes == null || attributes.Contains("ItemInfo")) hit["ItemInfo"] = JsonConvert.SerializeObject(fresh);
            hit["_highlightResult"] = new JObject
            {
                ["keyword"] = new JObject
                {
                    ["value"] = Highlight(keyword, kwWords),
                    ["matchLevel"] = kwWords.Any(w => w == keyword) ? "full" : "partial",
                    ["matchedWords"] = new JArray(kwWords)
                },
                ["ItemInfo"] = new JObject
                {
                    ["value"] = JsonConvert.SerializeObject(infos),
                    ["matchLevel"] = infoWords.Count == words.Count ? "full" : "partial",
                    ["matchedWords"] = new JArray(infoWords)
                }
            };
            hits.Add(hit);
        }
        var total = hits.Count;
        // The page is fixed at 0 and nbPages is left out: the stub takes no page argument and
        // returns only the first hitsPerPage hits (20 when none is given). An Algolia response
        // reports nbPages and can serve later pages. hitsPerPage here echoes the argument as
        // given, even 0.
        return new JObject
        {
            ["hits"] = new JArray(hits.Take(hitsPerPage > 0 ? hitsPerPage : 20)),
            ["nbHits"] = total, ["page"] = 0, ["hitsPerPage"] = hitsPerPage, ["query"] = query
        };
    }
}

public static class Documents
{
    /// <summary>
    /// Encrypts content as the client's Protection.OpenSSLDecrypt2 reads it: AES-256-CBC with key and IV
    /// from the passphrase (OpenSSL EVP_BytesToKey, MD5), base64 of "Salted__" + salt + cipher text.
    /// The client's passphrase for an item is "{PassID * PID}{UserPass decoded from base64}".
    /// </summary>
    public static string Encrypt(string text, string passphrase) => Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(text), passphrase));

    /// <summary>The same, as bytes ("Salted__" + salt + cipher text): the client's Protection.Decrypt reads them.</summary>
    public static byte[] Encrypt(byte[] data, string passphrase)
    {
        var salt = System.Security.Cryptography.RandomNumberGenerator.GetBytes(8);
        var pass = Encoding.UTF8.GetBytes(passphrase);
        var derived = new List<byte>();
        var block = Array.Empty<byte>();
        while (derived.Count < 48)
        {
            block = System.Security.Cryptography.MD5.HashData(block.Concat(pass).Concat(salt).ToArray());
            derived.AddRange(block);
        }
        using var aes = System.Security.Cryptography.Aes.Create();
        aes.Key = derived.Take(32).ToArray();
        var cipher = aes.EncryptCbc(data, derived.Skip(32).Take(16).ToArray());
        return Encoding.ASCII.GetBytes("Salted__").Concat(salt).Concat(cipher).ToArray();
    }

    public static string Html(string title, string body) =>
        $"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{System.Net.WebUtility.HtmlEncode(title)}</title></head>" +
        $"<body><h2>{System.Net.WebUtility.HtmlEncode(title)}</h2>{body}</body></html>";

    static string PdfText(string s) => (s ?? "").Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");

    /// <summary>A one-page PDF with the given lines and, when named, AcroForm text fields (names as given).</summary>
    public static byte[] Pdf(string title, IEnumerable<string> lines, IList<(string Name, string Label)> fields = null)
    {
        fields ??= new List<(string, string)>();
        var content = new StringBuilder($"BT /F1 16 Tf 50 790 Td ({PdfText(title)}) Tj ET\n");
        var y = 760;
        foreach (var l in lines) { content.Append($"BT /F1 11 Tf 50 {y} Td ({PdfText(l)}) Tj ET\n"); y -= 16; }
        var widgets = new List<string>();
        foreach (var (name, label) in fields)
        {
            y -= 10;
            content.Append($"BT /F1 11 Tf 50 {y} Td ({PdfText(label)}) Tj ET\n");
            widgets.Add($"<< /Type /Annot /Subtype /Widget /FT /Tx /T ({PdfText(name)}) /V () /Rect [200 {y - 4} 545 {y + 14}] /F 4 /P 3 0 R /DA (/Helv 11 Tf 0 g) >>");
            y -= 24;
        }
        var firstWidget = 6;
        var fieldRefs = string.Join(" ", widgets.Select((_, i) => $"{firstWidget + i} 0 R"));
        var objects = new List<string>
        {
            "<< /Type /Catalog /Pages 2 0 R" + (widgets.Count > 0 ? $" /AcroForm << /Fields [{fieldRefs}] /DA (/Helv 0 Tf 0 g) /DR << /Font << /Helv 5 0 R >> >> >>" : "") + " >>",
            "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 5 0 R /Helv 5 0 R >> >> /Contents 4 0 R" + (widgets.Count > 0 ? $" /Annots [{fieldRefs}]" : "") + " >>",
            $"<< /Length {Encoding.ASCII.GetByteCount(content.ToString())} >>\nstream\n{content}endstream",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>"
        };
        objects.AddRange(widgets);
        return Write(objects);
    }

    /// <summary>An e-book: a page per part, each with a bookmark (the document's outline) that opens it.</summary>
    public static byte[] Book(string title, IList<string> parts, string footer)
    {
        var n = parts.Count;
        var objects = new List<string>
        {
            "<< /Type /Catalog /Pages 2 0 R /Outlines 3 0 R /PageMode /UseOutlines >>",
            $"<< /Type /Pages /Kids [{string.Join(" ", parts.Select((_, i) => $"{5 + 3 * i} 0 R"))}] /Count {n} >>",
            $"<< /Type /Outlines /First 7 0 R /Last {4 + 3 * n} 0 R /Count {n} >>",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>"
        };
        for (var i = 0; i < n; i++)
        {
            var content = $"BT /F1 16 Tf 50 790 Td ({PdfText(title)}) Tj ET\nBT /F1 11 Tf 50 760 Td ({PdfText(parts[i])}) Tj ET\nBT /F1 9 Tf 50 40 Td ({PdfText(footer)}) Tj ET\n";
            objects.Add($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents {6 + 3 * i} 0 R >>");
            objects.Add($"<< /Length {Encoding.ASCII.GetByteCount(content)} >>\nstream\n{content}endstream");
            objects.Add($"<< /Title ({PdfText(parts[i])}) /Parent 3 0 R" + (i > 0 ? $" /Prev {4 + 3 * i} 0 R" : "") + (i < n - 1 ? $" /Next {10 + 3 * i} 0 R" : "") + $" /Dest [{5 + 3 * i} 0 R /Fit] >>");
        }
        return Write(objects);
    }

    static byte[] Write(IList<string> objects)
    {
        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (var i = 0; i < objects.Count; i++)
        {
            offsets.Add(Encoding.ASCII.GetByteCount(pdf.ToString()));
            pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
        }
        var xref = Encoding.ASCII.GetByteCount(pdf.ToString());
        pdf.Append($"xref\n0 {objects.Count + 1}\n0000000000 65535 f \n");
        foreach (var o in offsets) pdf.Append($"{o:D10} 00000 n \n");
        pdf.Append($"trailer\n<< /Size {objects.Count + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return Encoding.ASCII.GetBytes(pdf.ToString());
    }
}
