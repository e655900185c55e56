/*
 * Lets a HtmlAgilityPack node's ChildNodes be enumerated through a Children extension method.
 */
using System;
using System.Collections.Generic;
using HtmlAgilityPack;

namespace Utilities
{
    public static class HtmlExtensions
    {
        public static IEnumerable<HtmlNode> Children(this HtmlNode node) => node.ChildNodes;
    }
}
