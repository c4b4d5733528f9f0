// Stand-in for Spire.PDF, which no registry serves, with only the members that src/Program.cs
// calls. PDFsharp 6.2.4 reads and writes the PDF; System.Drawing decodes and re-encodes the images.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.IO;

namespace Spire.License
{
    public static class LicenseProvider
    {
        // Kept only; the stand-in reads no licence.
        private static string licenseFileFullPath;

        public static void SetLicenseFileFullPath(string path) => licenseFileFullPath = path;
    }
}

namespace Spire.Pdf
{
    public class PdfFileInfo
    {
        // PDFsharp always writes the file in full.
        public bool IncrementalUpdate { get; set; }
    }

    public class PdfDocument : IDisposable
    {
        private PdfSharp.Pdf.PdfDocument document;

        public PdfFileInfo FileInfo { get; } = new PdfFileInfo();

        public List<PdfPageBase> Pages { get; } = new List<PdfPageBase>();

        public void LoadFromFile(string fileName)
        {
            document = PdfReader.Open(fileName, PdfDocumentOpenMode.Modify);
            Pages.AddRange(document.Pages.Cast<PdfPage>().Select(page => new PdfPageBase(page)));
        }

        public void SaveToFile(string fileName) => document.Save(fileName);

        public void Close() => Dispose();

        public void Dispose() => document?.Dispose();
    }

    public class PdfPageBase
    {
        private readonly PdfPage page;

        internal PdfPageBase(PdfPage page) => this.page = page;

        // The page's JPEG image XObjects in order, so an index means the same image everywhere.
        internal List<PdfDictionary> Images()
        {
            PdfDictionary xObjects = page.Resources.Elements.GetDictionary("/XObject");
            return (xObjects?.Elements.Values ?? new PdfItem[0])
                .Select(item => (item as PdfReference)?.Value as PdfDictionary)
                .Where(image => image?.Elements.GetName("/Subtype") == "/Image" && image.Elements["/Filter"]?.ToString().Trim('[', ']', ' ') == "/DCTDecode")
                .ToList();
        }

        internal static Image Decode(PdfDictionary image) => Image.FromStream(new MemoryStream(image.Stream.Value));

        public bool TryCompressImage(int index)
        {
            PdfDictionary image = Images()[index];
            ImageCodecInfo jpeg = ImageCodecInfo.GetImageEncoders().First(codec => codec.MimeType == "image/jpeg");
            EncoderParameters parameters = new EncoderParameters(1);
            parameters.Param[0] = new EncoderParameter(Encoder.Quality, 50L);
            using (Image decoded = Decode(image))
            using (Bitmap bitmap = new Bitmap(decoded))
            using (MemoryStream output = new MemoryStream())
            {
                bitmap.Save(output, jpeg, parameters);
                if (output.Length >= image.Stream.Length)
                {
                    return false;
                }

                image.Stream.Value = output.ToArray();
                image.Elements.SetName("/ColorSpace", "/DeviceRGB");
                return true;
            }
        }
    }
}

namespace Spire.Pdf.Utilities
{
    public class PdfImageInfo
    {
        public Image Image { get; internal set; }
    }

    public class PdfImageHelper
    {
        /// <summary>
        /// This stub lists only the page's DCTDecode (JPEG) images, in the same order as the
        /// indexes TryCompressImage takes; Spire lists every image on the page.
        /// </summary>
        public PdfImageInfo[] GetImagesInfo(PdfPageBase page) =>
            page.Images().Select(image => new PdfImageInfo { Image = PdfPageBase.Decode(image) }).ToArray();
    }
}
