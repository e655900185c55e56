/*
 * Pairs a barcode string with a decimal weight and holds no behaviour.
 */
namespace QRTypes
{
    public class BarcodeData
    {
        public string Barcode { get; set; }
        public decimal Weight { get; set; }
    }
}
