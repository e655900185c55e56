// Stand-in for CommonMark.NET's converter: Markdown to HTML, handed on to Markdig.
namespace CommonMark
{
    public static class CommonMarkConverter
    {
        public static string Convert(string source) => Markdig.Markdown.ToHtml(source ?? string.Empty);
    }
}
