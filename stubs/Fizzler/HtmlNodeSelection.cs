// Stand-in for Fizzler.Systems.HtmlAgilityPack: CSS selectors (tag, #id, .class, [attr], [attr=value],
// descendant combinator, comma lists) over HtmlAgilityPack nodes.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using HtmlAgilityPack;

namespace Fizzler.Systems.HtmlAgilityPack
{
    public static class HtmlNodeSelection
    {
        static readonly Regex Simple = new Regex(@"^(?<tag>[\w*-]+)?(?<parts>(#[\w-]+|\.[\w-]+|\[[\w-]+(=[""']?[^\]""']*[""']?)?\])*)$");
        static readonly Regex Part = new Regex(@"#(?<id>[\w-]+)|\.(?<cls>[\w-]+)|\[(?<attr>[\w-]+)(=[""']?(?<val>[^\]""']*)[""']?)?\]");

        public static IEnumerable<HtmlNode> QuerySelectorAll(this HtmlNode node, string selector)
        {
            return selector.Split(',').SelectMany(s => Select(node, s.Trim())).Distinct();
        }

        public static HtmlNode QuerySelector(this HtmlNode node, string selector) => node.QuerySelectorAll(selector).FirstOrDefault();

        static IEnumerable<HtmlNode> Select(HtmlNode root, string selector)
        {
            IEnumerable<HtmlNode> current = new[] { root };
            foreach (var step in selector.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries))
                current = current.SelectMany(n => n.Descendants()).Where(d => Matches(d, step)).Distinct().ToList();
            return current;
        }

        static bool Matches(HtmlNode node, string step)
        {
            if (node.NodeType != HtmlNodeType.Element) return false;
            var m = Simple.Match(step);
            // A step outside the tag/#id/.class/[attr] grammar, such as a '>' combinator or a
            // pseudo-class, matches nothing in this stub, whereas Fizzler supports both.
            if (!m.Success) return false;
            var tag = m.Groups["tag"].Value;
            if (tag.Length > 0 && tag != "*" && node.Name != tag.ToLowerInvariant()) return false;
            foreach (Match p in Part.Matches(m.Groups["parts"].Value))
            {
                if (p.Groups["id"].Success && node.Id != p.Groups["id"].Value) return false;
                if (p.Groups["cls"].Success && !node.GetClasses().Contains(p.Groups["cls"].Value)) return false;
                if (p.Groups["attr"].Success)
                {
                    var attr = node.Attributes[p.Groups["attr"].Value];
                    if (attr == null || (p.Groups["val"].Success && attr.Value != p.Groups["val"].Value)) return false;
                }
            }
            return true;
        }
    }
}
