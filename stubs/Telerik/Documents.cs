// Stand-in for Telerik Document Processing (paid, not served): RadFixedDocument and PdfFormatProvider; PDF reading, AcroForm filling, flattening and writing hand on to PdfSharpCore, text and bookmarks to PdfPig.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.AcroForms;
using PdfSharpCore.Pdf.IO;
using Telerik.Windows.Documents.Fixed.Model.Actions;
using Telerik.Windows.Documents.Fixed.Model.Common;
using Telerik.Windows.Documents.Fixed.Model.InteractiveForms;
using Telerik.Windows.Documents.Fixed.Model.Navigation;

namespace Telerik.Windows.Documents.Fixed.Model.Common
{
    public enum PageMode { UseNone, UseOutlines, UseThumbs, FullScreen, UseOC, UseAttachments, UseBookmarks = UseOutlines }
}

namespace Telerik.Windows.Documents.Fixed.Model.Actions
{
    public abstract class Action { }
    public class UriAction : Action { public Uri Uri { get; set; } }
    public class GoToAction : Action { public Destination Destination { get; set; } }
}

namespace Telerik.Windows.Documents.Fixed.Model.Navigation
{
    /// <summary>A place in the document: its page.</summary>
    public class Destination { public RadFixedPage Page { get; set; } }

    /// <summary>An outline entry.</summary>
    public class BookmarkItem
    {
        public BookmarkItem(string title, Destination destination) { Title = title; Destination = destination; }
        public string Title { get; set; }
        public Destination Destination { get; set; }
        public Model.Actions.Action Action { get; set; }
        public IList<BookmarkItem> Children { get; } = new List<BookmarkItem>();
    }
}

namespace Telerik.Windows.Documents.Fixed.Model.InteractiveForms
{
    /// <summary>An AcroForm field of an imported PDF.</summary>
    public abstract class FormField
    {
        internal FormField(string name) { Name = name; }
        public string Name { get; }
        public string UserInterfaceName { get; set; }
    }

    /// <summary>A text field: Value is written into the PDF when the document is exported.</summary>
    public abstract class TextField : FormField
    {
        internal TextField(string name) : base(name) { }
        public string Value { get; set; }
    }

    public class TextBoxField : TextField { public TextBoxField(string name) : base(name) { } }

    /// <summary>Fields other than text (check boxes, choices, buttons, signatures): kept as they are.</summary>
    internal sealed class OtherField : FormField
    {
        /// <summary>
        /// Check boxes, radio buttons, choice lists, buttons and signatures all become this one
        /// internal type here, which holds the value as text and is not written back on export,
        /// unlike Telerik, which exposes typed fields such as CheckBoxField and ComboBoxField.
        /// </summary>
        public OtherField(string name, string value) : base(name) { Value = value; }
        public string Value { get; }
    }

    public class FormFieldCollection : IEnumerable<FormField>
    {
        internal readonly List<FormField> Items = new List<FormField>();
        public int Count => Items.Count;
        public FormField this[string name] => Items.FirstOrDefault(f => f.Name == name);
        public IEnumerator<FormField> GetEnumerator() => Items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class AcroForm
    {
        public FormFieldCollection FormFields { get; } = new FormFieldCollection();
        /// <summary>
        /// FlattenFormFields only sets this flag here, and the fields stay in FormFields until
        /// Export draws them onto the pages, unlike Telerik, where flattening changes the document
        /// model at once.
        /// </summary>
        internal bool Flatten;
        /// <summary>Turns the fields into page content (done when the document is exported).</summary>
        public void FlattenFormFields() => Flatten = true;
    }
}

namespace Telerik.Windows.Documents.Fixed.Model
{
    public class RadFixedPage
    {
        internal RadFixedPage(RadFixedDocument owner, int index) { Document = owner; Index = index; }
        internal int Index { get; }
        internal RadFixedDocument Document { get; }
        /// <summary>The page's text (read by PdfPig).</summary>
        internal string Text => Document.PageText(Index);
        /// <summary>The page's web links (link annotations with a URI action, read by PdfPig).</summary>
        internal IList<Uri> Links => Document.PageLinks(Index);
    }

    public class RadFixedDocument
    {
        internal byte[] Bytes;
        string[] texts;
        public RadFixedDocument() { }

        /// <summary>A document read for viewing: pages, text and bookmarks (by PdfPig); PdfFormatProvider.Import adds the form fields.</summary>
        internal RadFixedDocument(byte[] bytes)
        {
            Bytes = bytes;
            using (var pig = UglyToad.PdfPig.PdfDocument.Open(bytes))
            {
                for (int i = 0; i < pig.NumberOfPages; i++) Pages.Add(new RadFixedPage(this, i));
                if (pig.TryGetBookmarks(out var marks)) foreach (var n in marks.Roots) Bookmarks.Add(Bookmark(n));
            }
        }

        BookmarkItem Bookmark(UglyToad.PdfPig.Outline.BookmarkNode n)
        {
            var page = n is UglyToad.PdfPig.Outline.DocumentBookmarkNode d && d.PageNumber >= 1 && d.PageNumber <= Pages.Count ? Pages[d.PageNumber - 1] : null;
            var b = new BookmarkItem(n.Title, page == null ? null : new Destination { Page = page });
            if (n is UglyToad.PdfPig.Outline.UriBookmarkNode u && Uri.TryCreate(u.Uri, UriKind.RelativeOrAbsolute, out var uri)) b.Action = new UriAction { Uri = uri };
            foreach (var c in n.Children) b.Children.Add(Bookmark(c));
            return b;
        }

        public IList<RadFixedPage> Pages { get; } = new List<RadFixedPage>();
        public AcroForm AcroForm { get; } = new AcroForm();
        public IList<BookmarkItem> Bookmarks { get; } = new List<BookmarkItem>();
        public PageMode PageMode { get; set; }

        internal IList<Uri> PageLinks(int index)
        {
            if (Bytes == null) return new Uri[0];
            using (var pig = UglyToad.PdfPig.PdfDocument.Open(Bytes))
                return pig.GetPage(index + 1).ExperimentalAccess.GetAnnotations()
                    .Select(a => (a.Action as UglyToad.PdfPig.Actions.UriAction)?.Uri)
                    .Where(u => u != null && Uri.IsWellFormedUriString(u, UriKind.Absolute)).Select(u => new Uri(u)).Distinct().ToList();
        }

        internal string PageText(int index)
        {
            if (Bytes == null) return "";
            if (texts == null)
                using (var pig = UglyToad.PdfPig.PdfDocument.Open(Bytes))
                    texts = Enumerable.Range(1, pig.NumberOfPages).Select(n => string.Join(" ", pig.GetPage(n).GetWords().Select(w => w.Text))).ToArray();
            return index >= 0 && index < texts.Length ? texts[index] : "";
        }
    }
}

namespace Telerik.Windows.Documents.Fixed.FormatProviders
{
    public enum ReadingMode { AllAtOnce, OnDemand }
}

namespace Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.Import
{
    public class PdfImportSettings
    {
        public bool CopyStream { get; set; }
        public ReadingMode ReadingMode { get; set; }
    }
}

namespace Telerik.Windows.Documents.Fixed.FormatProviders.Pdf
{
    using Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.Import;
    using Telerik.Windows.Documents.Fixed.Model;

    /// <summary>Reads a PDF into a RadFixedDocument (pages, bookmarks, AcroForm fields) and writes it back (field values filled, flattened if asked).</summary>
    public class PdfFormatProvider
    {
        /// <summary>
        /// Import in this stub ignores both settings and always reads the whole file, unlike
        /// Telerik, where ReadingMode.OnDemand loads pages lazily.
        /// </summary>
        public PdfImportSettings ImportSettings { get; set; } = new PdfImportSettings();

        public RadFixedDocument Import(Stream input)
        {
            using (var ms = new MemoryStream()) { input.CopyTo(ms); return Import(ms.ToArray()); }
        }

        public RadFixedDocument Import(byte[] bytes)
        {
            var doc = new RadFixedDocument(bytes);
            using (var pdf = PdfReader.Open(new MemoryStream(bytes), PdfDocumentOpenMode.Import))
            {
                var fields = pdf.AcroForm?.Fields;
                if (fields != null) for (int i = 0; i < fields.Elements.Count; i++) Collect(fields[i], doc.AcroForm.FormFields.Items);
            }
            return doc;
        }

        /// <summary>The terminal fields (those whose kids, if any, are only widgets).</summary>
        static void Collect(PdfAcroField f, List<FormField> into)
        {
            if (f.HasKids && f.Fields.Elements.Count > 0 && Enumerable.Range(0, f.Fields.Elements.Count).Any(i => f.Fields[i].Elements.ContainsKey("/T")))
            {
                for (int i = 0; i < f.Fields.Elements.Count; i++) Collect(f.Fields[i], into);
                return;
            }
            FormField field;
            if (f is PdfTextField t) field = new TextBoxField(f.Name) { Value = t.Text };
            else field = new OtherField(f.Name, f.Value?.ToString());
            field.UserInterfaceName = f.Elements.GetString("/TU");
            into.Add(field);
        }

        public byte[] Export(RadFixedDocument document)
        {
            using (var ms = new MemoryStream()) { Export(document, ms); return ms.ToArray(); }
        }

        public void Export(RadFixedDocument document, Stream output)
        {
            // A document built in code, and not read by Import, throws here, unlike Telerik's
            // PdfFormatProvider, which exports a RadFixedDocument created from scratch.
            if (document.Bytes == null) throw new NotSupportedException("Only imported documents can be exported by this stand-in.");
            using (var pdf = PdfReader.Open(new MemoryStream(document.Bytes), PdfDocumentOpenMode.Modify))
            {
                var values = document.AcroForm.FormFields.OfType<TextField>().ToDictionary(f => f.Name, f => f.Value);
                var leaves = new List<PdfAcroField>();
                var fields = pdf.AcroForm?.Fields;
                if (fields != null) for (int i = 0; i < fields.Elements.Count; i++) Leaves(fields[i], leaves);
                foreach (var f in leaves.OfType<PdfTextField>())
                    if (values.TryGetValue(f.Name, out var v)) f.Value = new PdfString(v ?? "");
                if (pdf.AcroForm != null)
                {
                    if (document.AcroForm.Flatten) Flatten(pdf, leaves);
                    else pdf.AcroForm.Elements.SetBoolean("/NeedAppearances", true);
                }
                pdf.Save(output, false);
            }
        }

        static void Leaves(PdfAcroField f, List<PdfAcroField> into)
        {
            if (f.HasKids && f.Fields.Elements.Count > 0 && Enumerable.Range(0, f.Fields.Elements.Count).Any(i => f.Fields[i].Elements.ContainsKey("/T")))
                for (int i = 0; i < f.Fields.Elements.Count; i++) Leaves(f.Fields[i], into);
            else into.Add(f);
        }

        /// <summary>Draws each field's value where its widgets are, then removes the widgets and the form.</summary>
        static void Flatten(PdfDocument pdf, List<PdfAcroField> leaves)
        {
            var widgets = new List<(PdfDictionary widget, PdfAcroField field)>();
            foreach (var f in leaves)
            {
                var kids = f.Elements.GetArray("/Kids");
                if (kids == null || kids.Elements.Count == 0) widgets.Add((f, f));
                else for (int i = 0; i < kids.Elements.Count; i++) if (kids.Elements.GetDictionary(i) is PdfDictionary w) widgets.Add((w, f));
            }
            XFont font = null;
            foreach (var page in pdf.Pages)
            {
                var annots = page.Elements.GetArray("/Annots");
                if (annots == null) continue;
                XGraphics gfx = null;
                for (int i = annots.Elements.Count - 1; i >= 0; i--)
                {
                    var a = annots.Elements.GetDictionary(i);
                    if (a == null || a.Elements.GetName("/Subtype") != "/Widget") continue;
                    var hit = widgets.FirstOrDefault(w => ReferenceEquals(w.widget, a) || w.widget.Reference != null && w.widget.Reference == a.Reference);
                    var text = hit.field is PdfTextField tf ? tf.Value?.ToString() : hit.field is PdfCheckBoxField cb && cb.Checked ? "X" : null;
                    if (text is string s && s.StartsWith("(") && s.EndsWith(")")) text = s.Substring(1, s.Length - 2);
                    if (!string.IsNullOrEmpty(text))
                    {
                        var r = a.Elements.GetRectangle("/Rect");
                        gfx = gfx ?? XGraphics.FromPdfPage(page, XGraphicsPdfPageOptions.Append);
                        font = font ?? new XFont(FontName(), 10);
                        var top = page.Height.Point - Math.Max(r.Y1, r.Y2);
                        gfx.DrawString(text, font, XBrushes.Black, new XRect(Math.Min(r.X1, r.X2) + 2, top, Math.Abs(r.X2 - r.X1) - 2, Math.Abs(r.Y2 - r.Y1)), XStringFormats.CenterLeft);
                    }
                    annots.Elements.RemoveAt(i);
                }
                gfx?.Dispose();
            }
            pdf.Internals.Catalog.Elements.Remove("/AcroForm");
        }

        static string FontName()
        {
            try { return PdfSharpCore.Fonts.GlobalFontSettings.FontResolver?.DefaultFontName ?? "Arial"; } catch (Exception) { return "Arial"; }
        }
    }
}
