/*
 * Holds options for producing a PDF: a heading text with a fixed default, watermark and signature
 * switches with their texts, and the user's email. It has no behavior of its own.
 */
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Utilities;
using AlgoliaEntries;
using Taltevo.CommonTypes;
using ObvoRio.ViewModels;
using ObvoRio.Infrastructure;
using QRTypes;
using ViewModels;
using Types;

namespace QRModels.ViewModels
{
    public class PDFConversionOptions
    {
        public string HeadingText { get; set; } = "Curated by Brivetro Publishers (Pvt) Ltd";
        public bool IncludeWatermark { get; set; }
        public bool IncludeSignature { get; set; }
        public string WatermarkText { get; set; }
        public string UserEmail { get; set; }
        public string SignatureTitle { get; set; }
    }
}
