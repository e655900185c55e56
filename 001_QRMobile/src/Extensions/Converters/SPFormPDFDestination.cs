/*
 * Uses a PDF's AcroForm as a fill-in target. The constructor imports the whole stream into a
 * RadFixedDocument, and callers then read and write text fields by name. Both Save overloads
 * export a copy with the form fields flattened into page content. The in-memory document keeps its
 * live fields, so it can be filled and saved more than once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Telerik.Windows.Documents.Fixed.FormatProviders;
using Telerik.Windows.Documents.Fixed.FormatProviders.Pdf;
using Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.Import;
using Telerik.Windows.Documents.Fixed.Model;
using Telerik.Windows.Documents.Fixed.Model.InteractiveForms;
using Utilities;

namespace QRMobile.Helpers
{
    public class SPFormPDFDestination : IFormDestination
    {
        private List<(string Name, string UserName)> _list;

        private RadFixedDocument Document { get; set; }

        public IReadOnlyCollection<(string Name, string UserName)> Fields
        {
            get
            {
                // The name list is built on the first read of Fields and the same list is returned
                // after that.
                if (_list == null)
                {
                    _list = new List<(string Name, string UserName)>();
                    foreach (FormField fF in Document.AcroForm.FormFields)
                    {
                        _list.Add((fF.Name, fF.UserInterfaceName));
                    }
                }
                return _list;
            }
        }

        public SPFormPDFDestination(Stream pdfStream)
        {
            // CopyStream with AllAtOnce has the import read the whole input up front rather than
            // reading from pdfStream later.
            PdfFormatProvider provider = new PdfFormatProvider()
            {
                ImportSettings = new PdfImportSettings()
                {
                    CopyStream = true,
                    ReadingMode = ReadingMode.AllAtOnce
                }
            };

            Document = provider.Import(pdfStream);
        }

        public object GetValue(string name)
        {
            // Returns null when no field has the name. A repeated name makes SingleOrDefault
            // throw, and a field that isn't a TextField makes the cast throw.
            return ((TextField)Document.AcroForm.FormFields.SingleOrDefault(f => f.Name == name))?.Value;
        }

        public bool HasField(string name)
        {
            return Document.AcroForm.FormFields.Any(f => f.Name == name);
        }

        public byte[] Save()
        {
            PdfFormatProvider docProvider = new PdfFormatProvider();
            byte[] bytes = docProvider.Export(Document);
            // Flattening is done on a reimported copy, so Document keeps its editable fields;
            // Save, then SetValue, then Save again gives a second PDF holding the new value.
            RadFixedDocument flatDoc = docProvider.Import(bytes);
            flatDoc.AcroForm.FlattenFormFields();
            return docProvider.Export(flatDoc);
        }

        public void Save(Stream stream)
        {
            PdfFormatProvider docProvider = new PdfFormatProvider();
            byte[] bytes = docProvider.Export(Document);
            RadFixedDocument flatDoc = docProvider.Import(bytes);
            flatDoc.AcroForm.FlattenFormFields();
            docProvider.Export(flatDoc, stream);
        }

        /// <summary>
        /// Single throws when the name is missing or repeated, so HasField can be checked first;
        /// null stores a null value and anything else stores its ToString.
        /// </summary>
        public void SetValue(string name, object value)
        {
            ((TextField)Document.AcroForm.FormFields.Single(f => f.Name == name)).Value = value?.ToString();
        }
    }
}
