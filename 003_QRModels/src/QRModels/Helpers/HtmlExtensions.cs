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

namespace Utils
{
    public static class EnumUtils
    {
        public static string Enum2Description(object value) => Utilities.EnumUtils.Enum2Description(value);

        public static string Enum2Description<T>(T value) => Utilities.EnumUtils.Enum2Description(value);
    }
}
