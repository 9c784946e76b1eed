/*
 * Bundles what one PDF page draws with: the target page, the WPF visual it renders, and a default
 * Times New Roman font. Callers assign Formatter and Graphics after construction; both stay null
 * until then.
 */
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using System.Windows.Media;

using Document = PdfSharp.Pdf.PdfDocument;
using Page = PdfSharp.Pdf.PdfPage;
using Thickness = System.Windows.Thickness;


namespace SyvoVex.Services
{
  public class PdfSheetPage
  {
    public XTextFormatter Formatter { get; set; }
    public XGraphics Graphics { get; set; }
    public Page Page { get; private set; }
    public XFont Font { get; private set; }

    public Visual ParentVisual { get; private set; }

    public PdfSheetPage(Visual visual, Page page)
    {
      this.Page = page;
      ParentVisual = visual;
      // Fixed at size 1.0 here; the font is set only by the constructor.
      this.Font = new XFont(
        "Times New Roman",
        1.0);
    }
  }
}
