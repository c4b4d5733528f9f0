/*
 * Compresses the large images in a PDF. The input and output paths come from the command line.
 * Main points the Spire license provider at a license file beside the executable before
 * CompressedPDF loads the document. CompressedPDF shows a status form and walks the pages,
 * advancing progress by percent. On each page it compresses images of 500 pixels or more in either
 * dimension. It then saves the result, and whether it succeeded or failed it hides the form and
 * forces garbage collection.
 */
using System;
using System.IO;
using System.Windows.Forms;
using QUANETIX.BT.Common.Forms;

namespace QUANETIX.CompressPDF
{
    internal static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            // Expects at least two arguments: the input path first, then the output path.
            string input = args[0];

            string output = args[1];

            string licenseFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "license.elic.xml");

            Spire.License.LicenseProvider.SetLicenseFileFullPath(licenseFile);

            CompressedPDF(input, output);
        }

        private static void CompressedPDF(string input, string output)
        {
            try
            {
                StatusFormService.ShowStatusForm(100, "正在压缩中，请稍候......", 0);

                using (Spire.Pdf.PdfDocument doc = new Spire.Pdf.PdfDocument())
                {
                    doc.LoadFromFile(input);

                    // With incremental update off, the saved file is written whole instead of as
                    // an update appended to the original bytes.
                    doc.FileInfo.IncrementalUpdate = false;

                    int step = 0;

                    int totalPageCount = doc.Pages.Count;

                    Spire.Pdf.Utilities.PdfImageHelper imageHelper = new Spire.Pdf.Utilities.PdfImageHelper();

                    foreach (Spire.Pdf.PdfPageBase page in doc.Pages)
                    {
                        if (page == null)
                        {
                            continue;
                        }

                        // IndexOf is zero-based, so adding one gives the page number used in the
                        // description and the percent.
                        int idx = doc.Pages.IndexOf(page) + 1;

                        // Progress in percent, e.g. page 3 of 8 gives 3*100/8 = 37; StepIt is
                        // called once for every percent gained.
                        int thisStep = idx * 100 / totalPageCount;

                        StatusFormService.SetDescription($"正在压缩中（第{idx}页），请稍候......");

                        while (thisStep > step)
                        {
                            StatusFormService.StepIt();
                            step++;
                        }

                        Spire.Pdf.Utilities.PdfImageInfo[] imageInfos = imageHelper.GetImagesInfo(page);

                        if (imageInfos.Length > 0)
                        {
                            Console.WriteLine($"第{idx}页 {DateTime.Now}");

                            for (int i = 0; i < imageInfos.Length; i++)
                            {
                                var image = imageInfos[i].Image;

                                // An image is skipped only when both sides are under 500, so
                                // 600x300 is compressed but 499x499 is not.
                                if (image.Size.Width < 500 && image.Size.Height < 500)
                                {
                                    continue;
                                }

                                Console.WriteLine($"    第{i + 1}张 {image.Size.Width}x{image.Size.Height}");

                                // The compression takes the image's position on the page, which
                                // matches its index in the GetImagesInfo array.
                                page.TryCompressImage(i);
                            }

                            // Disposes the bitmaps that GetImagesInfo returned once the page is
                            // done, so their memory is freed page by page.
                            foreach (Spire.Pdf.Utilities.PdfImageInfo imageInfo in imageInfos)
                            {
                                imageInfo.Image?.Dispose();
                            }
                        }
                    }

                    doc.SaveToFile(output);

                    doc?.Close();

                    doc?.Dispose();
                }
            }
            catch (Exception ex)
            {
                // A failure is reported only through a message box, and the program then ends
                // normally.
                MessageBox.Show(ex.Message);
            }
            finally
            {
                // Runs after success or failure alike, so the form never stays open; the second
                // collection reclaims objects released by finalizers.
                StatusFormService.HideStatusForm();
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
        }
    }
}
