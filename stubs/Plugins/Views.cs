// Stand-in for Plugin.Badge, LabelHtml.Forms.Plugin and ZXing.Net.Mobile.Forms (not served here): a badge, an HTML label, and the barcode scanner view (the camera is the console host's scan command).
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Xamarin.Forms;

namespace Plugin.Badge
{
    internal static class NamespaceMarker { }
}

namespace Plugin.Badge.Abstractions
{
    /// <summary>A small count bubble (the screen shows its text).</summary>
    public class Badge : View
    {
        public static readonly BindableProperty BadgeTextProperty = BindableProperty.Create(nameof(BadgeText), typeof(string), typeof(Badge));
        public static readonly BindableProperty BadgeTextColorProperty = BindableProperty.Create(nameof(BadgeTextColor), typeof(Color), typeof(Badge), Color.Default);
        public static readonly BindableProperty BadgeFontSizeProperty = BindableProperty.Create(nameof(BadgeFontSize), typeof(double), typeof(Badge), -1.0);
        public static readonly BindableProperty BadgeFontAttributesProperty = BindableProperty.Create(nameof(BadgeFontAttributes), typeof(FontAttributes), typeof(Badge), FontAttributes.None);
        public string BadgeText { get => (string)GetValue(BadgeTextProperty); set => SetValue(BadgeTextProperty, value); }
        public Color BadgeTextColor { get => (Color)GetValue(BadgeTextColorProperty); set => SetValue(BadgeTextColorProperty, value); }
        public double BadgeFontSize { get => (double)GetValue(BadgeFontSizeProperty); set => SetValue(BadgeFontSizeProperty, value); }
        public FontAttributes BadgeFontAttributes { get => (FontAttributes)GetValue(BadgeFontAttributesProperty); set => SetValue(BadgeFontAttributesProperty, value); }
        /// <summary>What the screen shows.</summary>
        public string Text => BadgeText;
    }
}

namespace LabelHtml.Forms.Plugin.Abstractions
{
    /// <summary>
    /// A label whose Text is HTML. A touch (the console host's tap) follows its first link: Navigating is raised and,
    /// unless cancelled, the link is opened (reported by the host) and Navigated is raised.
    /// </summary>
    public class HtmlLabel : Label
    {
        public event EventHandler<WebNavigatingEventArgs> Navigating;
        public event EventHandler<WebNavigatingEventArgs> Navigated;

        public void SendTapped()
        {
            var m = Regex.Match(Text ?? "", "<a\\s[^>]*href\\s*=\\s*[\"']([^\"']+)[\"']", RegexOptions.IgnoreCase);
            if (m.Success) SendNavigating(System.Net.WebUtility.HtmlDecode(m.Groups[1].Value));
        }

        /// <summary>A touch on the link to <paramref name="url"/>.</summary>
        public void SendNavigating(string url)
        {
            var e = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
            Navigating?.Invoke(this, e);
            if (e.Cancel) return;
            ConsoleHost.Notify("open " + url);
            Navigated?.Invoke(this, new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url));
        }
    }
}

namespace ZXing
{
    public enum BarcodeFormat { AZTEC = 1, CODABAR = 2, CODE_39 = 4, CODE_93 = 8, CODE_128 = 16, DATA_MATRIX = 32, EAN_8 = 64, EAN_13 = 128, ITF = 256, MAXICODE = 512, PDF_417 = 1024, QR_CODE = 2048, RSS_14 = 4096, RSS_EXPANDED = 8192, UPC_A = 16384, UPC_E = 32768 }

    /// <summary>A code read by the scanner.</summary>
    public class Result
    {
        public Result(string text, byte[] rawBytes, BarcodeFormat format) { Text = text; RawBytes = rawBytes; BarcodeFormat = format; Timestamp = DateTime.Now.Ticks; }
        public string Text { get; }
        public byte[] RawBytes { get; }
        public BarcodeFormat BarcodeFormat { get; }
        public long Timestamp { get; }
        public override string ToString() => Text;
    }
}

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public List<BarcodeFormat> PossibleFormats { get; set; } = new List<BarcodeFormat>();
        public int DelayBetweenContinuousScans { get; set; }
    }
}

namespace ZXing.Net.Mobile.Forms
{
    using ZXing.Mobile;

    /// <summary>
    /// The camera view. While IsScanning and IsAnalyzing it reports each code the console host's scan command gives
    /// (ConsoleHost.Scanned) through OnScanResult and ScanResultCommand, as a QR code.
    /// </summary>
    public class ZXingScannerView : View
    {
        public delegate void ScanResultDelegate(Result result);
        public static readonly BindableProperty IsScanningProperty = BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((ZXingScannerView)b).Camera((bool)n));
        public static readonly BindableProperty IsAnalyzingProperty = BindableProperty.Create(nameof(IsAnalyzing), typeof(bool), typeof(ZXingScannerView), true, BindingMode.TwoWay);
        public static readonly BindableProperty ResultProperty = BindableProperty.Create(nameof(Result), typeof(Result), typeof(ZXingScannerView), null, BindingMode.OneWayToSource);
        public static readonly BindableProperty ScanResultCommandProperty = BindableProperty.Create(nameof(ScanResultCommand), typeof(ICommand), typeof(ZXingScannerView));

        public bool IsScanning { get => (bool)GetValue(IsScanningProperty); set => SetValue(IsScanningProperty, value); }
        public bool IsAnalyzing { get => (bool)GetValue(IsAnalyzingProperty); set => SetValue(IsAnalyzingProperty, value); }
        public Result Result { get => (Result)GetValue(ResultProperty); set => SetValue(ResultProperty, value); }
        public ICommand ScanResultCommand { get => (ICommand)GetValue(ScanResultCommandProperty); set => SetValue(ScanResultCommandProperty, value); }
        public MobileBarcodeScanningOptions Options { get; set; } = new MobileBarcodeScanningOptions();
        public event ScanResultDelegate OnScanResult;
        /// <summary>What the screen shows.</summary>
        public string Text => IsScanning ? "(camera on: scan <text>)" : null;

        void Camera(bool on)
        {
            ConsoleHost.Scanned -= Scanned;
            if (on) ConsoleHost.Scanned += Scanned;
        }

        void Scanned(string text)
        {
            if (!IsScanning || !IsAnalyzing) return;
            var r = new Result(text, System.Text.Encoding.UTF8.GetBytes(text ?? ""), BarcodeFormat.QR_CODE);
            Result = r;
            OnScanResult?.Invoke(r);
            if (ScanResultCommand?.CanExecute(r) == true) ScanResultCommand.Execute(r);
        }
    }

    /// <summary>The scanner's overlay (texts over the camera picture).</summary>
    public class ZXingDefaultOverlay : Grid { }
}
