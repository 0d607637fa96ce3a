// Stand-in for the ZXing.Net.Mobile.Forms package (ZXingScannerView), written for this app:
// only the members that Dalvato/src uses (Page/QrCodePage.cs). There is no camera here:
// the host hands the view the text a camera would have read, through RaiseScanResult.
using ZXing;
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    /// <summary>
    /// The camera view. A code read is passed on through <see cref="OnScanResult"/> only while
    /// both <see cref="IsScanning"/> (the camera runs) and <see cref="IsAnalyzing"/> (frames are
    /// decoded) are true.
    /// </summary>
    public class ZXingScannerView : View
    {
        /// <summary>The handler of <see cref="OnScanResult"/>, nested here as in the package.</summary>
        public delegate void ScanResultDelegate(Result result);

        public static readonly BindableProperty IsScanningProperty = BindableProperty.Create(
            nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false, BindingMode.TwoWay);

        public static readonly BindableProperty IsAnalyzingProperty = BindableProperty.Create(
            nameof(IsAnalyzing), typeof(bool), typeof(ZXingScannerView), true, BindingMode.TwoWay);

        public static readonly BindableProperty IsTorchOnProperty = BindableProperty.Create(
            nameof(IsTorchOn), typeof(bool), typeof(ZXingScannerView), false, BindingMode.TwoWay);

        /// <summary>Raised for each code read while scanning and analysing.</summary>
        public event ScanResultDelegate OnScanResult;

        public bool IsScanning
        {
            get => (bool)GetValue(IsScanningProperty);
            set => SetValue(IsScanningProperty, value);
        }

        public bool IsAnalyzing
        {
            get => (bool)GetValue(IsAnalyzingProperty);
            set => SetValue(IsAnalyzingProperty, value);
        }

        /// <summary>The torch state; there is no torch here, the value is only kept.</summary>
        public bool IsTorchOn
        {
            get => (bool)GetValue(IsTorchOnProperty);
            set => SetValue(IsTorchOnProperty, value);
        }

        /// <summary>
        /// What the camera and decoder would do on a read: passes the result to OnScanResult when
        /// IsScanning and IsAnalyzing are both true. Returns whether it was passed on.
        /// </summary>
        public bool RaiseScanResult(Result result)
        {
            if (!IsScanning || !IsAnalyzing)
                return false;

            ScanResultDelegate handler = OnScanResult;
            if (handler == null)
                return false;

            handler(result);
            return true;
        }

        /// <summary>Reads <paramref name="text"/> as a QR code: RaiseScanResult with a QR_CODE result.</summary>
        public bool RaiseScanResult(string text)
            => RaiseScanResult(new Result(text, null, null, BarcodeFormat.QR_CODE));
    }
}
