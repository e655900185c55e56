/*
 * Carries a source code, an optional dispatch date and an array of barcode records.
 */
using Taltevo.CommonTypes;
using System;

namespace QRTypes
{
    public class BarcodeUpdate
    {
        public string SourceCode { get; set; }
        public DateTime? DispatchedDate { get; set; }
        public BarcodeData[] Barcodes { get; set; }
    }
}
