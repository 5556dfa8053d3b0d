// Stand-in for the PdfFileWriter library (not served by any registry): the members PdfCr calls,
// handed on to PDFsharp (pages, text, images) and QRCoder (the QR module matrix).
// Coordinates as PdfFileWriter takes them: inches, origin at the bottom left of the page.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace PdfFileWriter
{
    public enum PaperType { Letter, Legal, A3, A4, A5 }

    public enum UnitOfMeasure { Point, Inch, cm, mm }

    public enum TextJustify { Left, Center, Right }

    public enum DrawStyle { Fill }

    public enum ErrorCorrection { L, M, Q, H }

    public class PdfRectangle
    {
        public double Left, Bottom, Right, Top;

        public double Width { get { return Right - Left; } }

        public double Height { get { return Top - Bottom; } }
    }

    public class PdfDocument
    {
        internal readonly PdfSharp.Pdf.PdfDocument Pdf = new PdfSharp.Pdf.PdfDocument();
        internal readonly List<PdfContents> Contents = new List<PdfContents>();
        internal readonly double PageWidth, PageHeight;   // points
        internal readonly double Scale;                   // points per unit
        private readonly string fileName;

        public bool Debug { get; set; }

        public PdfDocument(PaperType paper, bool landscape, UnitOfMeasure unit, string fileName)
        {
            double w = paper == PaperType.A4 ? 595.28 : paper == PaperType.A3 ? 841.89 : paper == PaperType.A5 ? 419.53 : 612;
            double h = paper == PaperType.A4 ? 841.89 : paper == PaperType.A3 ? 1190.55 : paper == PaperType.A5 ? 595.28 : paper == PaperType.Legal ? 1008 : 792;
            PageWidth = landscape ? h : w;
            PageHeight = landscape ? w : h;
            Scale = unit == UnitOfMeasure.Inch ? 72 : unit == UnitOfMeasure.cm ? 72 / 2.54 : unit == UnitOfMeasure.mm ? 72 / 25.4 : 1;
            this.fileName = fileName;
            if (GlobalFontSettings.FontResolver == null)
            {
                GlobalFontSettings.FontResolver = new MonoFontResolver();
            }
        }

        public void CreateFile()
        {
            foreach (PdfContents c in Contents)
            {
                c.Gfx.Dispose();
            }
            Pdf.Options.CompressContentStreams = !Debug;
            Pdf.Save(fileName);
        }
    }

    public class PdfPage
    {
        internal readonly PdfDocument Document;
        internal readonly PdfSharp.Pdf.PdfPage Page;

        public PdfPage(PdfDocument document)
        {
            Document = document;
            Page = document.Pdf.AddPage();
            Page.Width = XUnit.FromPoint(document.PageWidth);
            Page.Height = XUnit.FromPoint(document.PageHeight);
        }
    }

    public class PdfContents
    {
        internal readonly XGraphics Gfx;
        private readonly PdfDocument doc;
        private double tx, ty;
        private readonly Stack<double[]> saved = new Stack<double[]>();

        public PdfContents(PdfPage page)
        {
            doc = page.Document;
            Gfx = XGraphics.FromPdfPage(page.Page);
            doc.Contents.Add(this);
        }

        private double X(double x)
        {
            return (x + tx) * doc.Scale;
        }

        private double Y(double y)
        {
            return doc.PageHeight - (y + ty) * doc.Scale;
        }

        /// <summary>
        /// Only the Translate offset is pushed here, and Translate only shifts later coordinates.
        /// PdfFileWriter's SaveGraphicsState and RestoreGraphicsState write the PDF q and Q
        /// operators, which save and restore the whole graphics state.
        /// </summary>
        public void SaveGraphicsState()
        {
            saved.Push(new double[] { tx, ty });
        }

        public void RestoreGraphicsState()
        {
            double[] t = saved.Pop();
            tx = t[0];
            ty = t[1];
        }

        public void Translate(double x, double y)
        {
            tx += x;
            ty += y;
        }

        public void DrawText(PdfFont font, double fontSize, double x, double y, TextJustify justify, DrawStyle style, Color color, string text)
        {
            XStringFormat format = justify == TextJustify.Center ? XStringFormats.BaseLineCenter
                : justify == TextJustify.Right ? XStringFormats.BaseLineRight : XStringFormats.BaseLineLeft;
            Gfx.DrawString(text, font.Font(fontSize), new XSolidBrush(XColor.FromArgb(color.ToArgb())), X(x), Y(y), format);
        }

        public void DrawImage(PdfImage image, double x, double y, double width, double height)
        {
            Gfx.DrawImage(image.Image, X(x), Y(y + height), width * doc.Scale, height * doc.Scale);
        }

        // x, y: the bottom left corner; size: the side of the code with its quiet zone
        public void DrawQRCode(PdfQRCode qr, double x, double y, double size)
        {
            int n = qr.Matrix.Count + 2 * qr.QuietZone;
            double m = size / n;
            for (int r = 0; r < qr.Matrix.Count; r++)
            {
                for (int c = 0; c < qr.Matrix[r].Count; c++)
                {
                    if (qr.Matrix[r][c])
                    {
                        Gfx.DrawRectangle(XBrushes.Black, X(x + (c + qr.QuietZone) * m), Y(y + size - (r + qr.QuietZone) * m), m * doc.Scale, m * doc.Scale);
                    }
                }
            }
        }
    }

    public class PdfFont
    {
        private readonly string family;
        private readonly XFontStyleEx style;
        private readonly double scale;

        private PdfFont(string family, XFontStyleEx style, double scale)
        {
            this.family = family;
            this.style = style;
            this.scale = scale;
        }

        /// <summary>
        /// The embed argument is ignored here, while PdfFileWriter embeds the font in the file only
        /// when it is true.
        /// </summary>
        public static PdfFont CreatePdfFont(PdfDocument document, string fontFamilyName, FontStyle fontStyle, bool embed)
        {
            return new PdfFont(fontFamilyName, (XFontStyleEx)(int)fontStyle, document.Scale);
        }

        internal XFont Font(double size)
        {
            return new XFont(family, size, style, new XPdfFontOptions(PdfFontEncoding.Unicode));
        }

        // height of capital letters in user units
        public double CapHeight(double fontSize)
        {
            XFont font = Font(fontSize);
            return font.Metrics.CapHeight * fontSize / font.Metrics.UnitsPerEm / scale;
        }
    }

    public class PdfImageControl
    {
        public double Resolution { get; set; }
        public int ImageQuality { get; set; } = 50;
    }

    public class PdfImage
    {
        internal readonly XImage Image;

        public int WidthPix { get { return Image.PixelWidth; } }

        public int HeightPix { get { return Image.PixelHeight; } }

        public PdfImage(PdfDocument document, string imageFileName, PdfImageControl imageControl)
        {
            // The imageControl argument is ignored, so the image goes in as PDFsharp loads it.
            // PdfFileWriter uses its Resolution and ImageQuality when writing the image.
            Image = XImage.FromFile(imageFileName);
        }

        // the largest rectangle of the image's proportions inside width x height, placed by alignment
        public PdfRectangle ImageSizePosition(double width, double height, ContentAlignment alignment)
        {
            double ratio = (double)HeightPix / WidthPix;
            double w = width, h = width * ratio;
            if (h > height)
            {
                h = height;
                w = height / ratio;
            }
            string a = alignment.ToString();
            double left = a.EndsWith("Left") ? 0 : a.EndsWith("Right") ? width - w : (width - w) / 2;
            double bottom = a.StartsWith("Bottom") ? 0 : a.StartsWith("Top") ? height - h : (height - h) / 2;
            return new PdfRectangle { Left = left, Bottom = bottom, Right = left + w, Top = bottom + h };
        }
    }

    public class PdfQRCode
    {
        internal readonly List<BitArray> Matrix = new List<BitArray>();
        internal readonly int QuietZone;

        public PdfQRCode(PdfDocument document, string text, ErrorCorrection errorCorrection, int quietZone)
        {
            QuietZone = quietZone;
            using (QRCoder.QRCodeGenerator generator = new QRCoder.QRCodeGenerator())
            using (QRCoder.QRCodeData data = generator.CreateQrCode(text, (QRCoder.QRCodeGenerator.ECCLevel)(int)errorCorrection))
            {
                // QRCoder adds a quiet zone of 4 modules: take the code itself
                for (int r = 4; r < data.ModuleMatrix.Count - 4; r++)
                {
                    BitArray row = new BitArray(data.ModuleMatrix.Count - 8);
                    for (int c = 0; c < row.Count; c++)
                    {
                        row[c] = data.ModuleMatrix[r][c + 4];
                    }
                    Matrix.Add(row);
                }
            }
        }
    }

    // every family is drawn with Debian's DejaVu Sans Mono (PDFsharp needs a font resolver here)
    internal class MonoFontResolver : IFontResolver
    {
        private static readonly string[] Files = { "/usr/share/fonts/truetype/dejavu/DejaVuSansMono.ttf", "/usr/share/fonts/truetype/dejavu/DejaVuSansMono-Bold.ttf" };

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            return new FontResolverInfo(bold ? "1" : "0");
        }

        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes(Files[faceName == "1" ? 1 : 0]);
        }
    }
}
