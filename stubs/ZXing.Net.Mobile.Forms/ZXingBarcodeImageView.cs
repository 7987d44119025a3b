// Replacement for ZXing.Net.Mobile.Forms' ZXingBarcodeImageView, which no registry here serves: an
// Image whose source is BarcodeValue drawn by ZXing.Net in BarcodeFormat at the sizes in
// BarcodeOptions, as a bitmap (BMP) stream. The drawing happens when the image is read, so options
// changed after the value are taken into account.
using System.IO;
using Xamarin.Forms;
using ZXing;
using ZXing.Common;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingBarcodeImageView : Image
    {
        private string _barcodeValue;
        private BarcodeFormat _barcodeFormat = BarcodeFormat.QR_CODE;

        public EncodingOptions BarcodeOptions { get; set; } = new EncodingOptions();

        public string BarcodeValue
        {
            get { return _barcodeValue; }
            set { _barcodeValue = value; Redraw(); }
        }

        public BarcodeFormat BarcodeFormat
        {
            get { return _barcodeFormat; }
            set { _barcodeFormat = value; Redraw(); }
        }

        private void Redraw()
        {
            Source = string.IsNullOrEmpty(_barcodeValue) ? null : ImageSource.FromStream(Draw);
        }

        private Stream Draw()
        {
            var writer = new BarcodeWriterPixelData { Format = _barcodeFormat, Options = BarcodeOptions };
            var pixels = writer.Write(_barcodeValue);
            // A 32-bit top-down BMP: 14-byte file header, 40-byte info header, then BGRA rows.
            var stream = new MemoryStream();
            var bmp = new BinaryWriter(stream);
            bmp.Write((byte)'B');
            bmp.Write((byte)'M');
            bmp.Write(54 + pixels.Pixels.Length);
            bmp.Write(0);
            bmp.Write(54);
            bmp.Write(40);
            bmp.Write(pixels.Width);
            bmp.Write(-pixels.Height);
            bmp.Write((short)1);
            bmp.Write((short)32);
            bmp.Write(0);
            bmp.Write(pixels.Pixels.Length);
            bmp.Write(2835);
            bmp.Write(2835);
            bmp.Write(0);
            bmp.Write(0);
            bmp.Write(pixels.Pixels);
            bmp.Flush();
            stream.Position = 0;
            return stream;
        }
    }
}
