// Stand-in for Xam.Forms.QRCode (namespace Xam.Forms.QRCodeGeneration), which NuGet does not serve here. The view is an
// Image whose Source is the QR code of Content (PNG made by QRCoder at the error-correction Level, dark modules in Color).
using System.IO;
using Xamarin.Forms;

namespace Xam.Forms.QRCodeGeneration
{
    public enum ECCLevel { L, M, Q, H }

    public class QRCode : Image
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(string), typeof(QRCode), null, propertyChanged: (b, o, n) => ((QRCode)b).Render());
        public static readonly BindableProperty LevelProperty = BindableProperty.Create(nameof(Level), typeof(ECCLevel), typeof(QRCode), ECCLevel.M, propertyChanged: (b, o, n) => ((QRCode)b).Render());
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(QRCode), Color.Black, propertyChanged: (b, o, n) => ((QRCode)b).Render());

        public string Content { get => (string)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public ECCLevel Level { get => (ECCLevel)GetValue(LevelProperty); set => SetValue(LevelProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }

        void Render()
        {
            if (string.IsNullOrEmpty(Content)) { Source = null; return; }
            using (var generator = new QRCoder.QRCodeGenerator())
            using (var data = generator.CreateQrCode(Content, (QRCoder.QRCodeGenerator.ECCLevel)(int)Level))
            {
                byte[] dark = { (byte)(Color.R * 255), (byte)(Color.G * 255), (byte)(Color.B * 255), 255 };
                byte[] png = new QRCoder.PngByteQRCode(data).GetGraphic(10, dark, new byte[] { 255, 255, 255, 255 });
                Source = ImageSource.FromStream(() => new MemoryStream(png));
            }
        }
    }
}
