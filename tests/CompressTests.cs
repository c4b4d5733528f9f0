/*
 * Builds a two-page PDF, each page holding one random-noise JPEG, and runs the program's entry
 * point on it. It then compares each page's image stream before and after. The 300×500 image must
 * come back smaller, and the 499×499 one must be unchanged byte for byte.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.IO;
using QUANETIX.BT.Common.Forms;
using Xunit;

namespace QUANETIX.CompressPDF.Tests
{
    public class CompressTests
    {
        [Fact]
        public void CompressesImagesOf500PixelsOrMoreAndLeavesSmallerOnes()
        {
            string input = Path.GetTempFileName(), output = Path.GetTempFileName();
            PdfDocument document = new PdfDocument();
            AddPageWithNoiseJpeg(document, 300, 500);
            AddPageWithNoiseJpeg(document, 499, 499);
            document.Save(input);

            // EntryPoint is the Main of the assembly that holds StatusFormService. Its string[]
            // argument of input and output paths is wrapped in an object[] because Invoke takes
            // the argument list.
            typeof(StatusFormService).Assembly.EntryPoint.Invoke(null, new object[] { new[] { input, output } });

            byte[][] before = ImageStreams(input), after = ImageStreams(output);
            Assert.Equal(2, after.Length);
            Assert.True(after[0].Length < before[0].Length);
            // Assert.Equal on two byte arrays compares their elements, so any re-encoding of the
            // small image fails the test.
            Assert.Equal(before[1], after[1]);
        }

        private static void AddPageWithNoiseJpeg(PdfDocument document, int width, int height)
        {
            Random random = new Random();
            MemoryStream jpeg = new MemoryStream();
            using (Bitmap bitmap = new Bitmap(width, height))
            {
                for (int x = 0; x < width; x++)
                    for (int y = 0; y < height; y++)
                        bitmap.SetPixel(x, y, Color.FromArgb(random.Next()));
                bitmap.Save(jpeg, ImageFormat.Jpeg);
            }
            using (XGraphics graphics = XGraphics.FromPdfPage(document.AddPage()))
                graphics.DrawImage(XImage.FromStream(jpeg), 0, 0);
        }

        private static byte[][] ImageStreams(string path)
        {
            using (PdfDocument document = PdfReader.Open(path, PdfDocumentOpenMode.Import))
                return document.Pages.Cast<PdfPage>()
                    .Select(page => page.Resources.Elements.GetDictionary("/XObject").Elements.Values.First())
                    .Select(image => ((PdfDictionary)((PdfReference)image).Value).Stream.Value)
                    .ToArray();
        }
    }
}
