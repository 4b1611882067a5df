/*
 * Builds a PDF report of a test run with PdfSharp by drawing text and shapes straight onto pages.
 * The caller creates it with a target path, and any existing file at that path is deleted at once.
 * WriteHeaderInfo must come first, because it starts the first page and creates the graphics
 * context. PrintTestCaseResult is then called for each item, and Dispose saves the file, the only
 * point where anything is written to disk. All drawing shares a cursor: MinX is the left margin,
 * CurY the next free vertical position and MaxY the lowest usable position above the footer.
 * NewPage resets this cursor, and each print method advances CurY.
 */
namespace Syteto.SQLTester.PDFExport
{
    using PdfSharp.Drawing;
    using PdfSharp.Drawing.Layout;
    using PdfSharp.Pdf;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using Brushes = PdfSharp.Drawing.XBrushes;

    public class PDF : IDisposable
    {
        #region FIELDS

        private string fileName;

        //http://www.pdfsharp.net/wiki/Winforms_sample.ashx
        private PdfDocument document;
        /// <summary>
        /// page and gfx always refer to the page currently being drawn; NewPage replaces both
        /// together.
        /// </summary>
        private PdfPage page;
        private XGraphics gfx;
        XFont fontArial8 = new XFont("Arial", 8, XFontStyle.Regular);
        XFont fontArial9 = new XFont("Arial", 9, XFontStyle.Regular);
        XFont fontArial10 = new XFont("Arial", 10, XFontStyle.Regular);
        XFont fontArial10b = new XFont("Arial", 10, XFontStyle.Bold);
        XFont fontArial12 = new XFont("Arial", 12, XFontStyle.Regular);
        XFont fontArial12b = new XFont("Arial", 12, XFontStyle.Bold);
        XFont fontArial14b = new XFont("Arial", 14, XFontStyle.Bold);
        XFont fontTimes9bold = new XFont("Times New Roman", 9, XFontStyle.Bold);
        XFont fontCourier12bold = new XFont("Courier New", 12, XFontStyle.Bold);
        XFont fontWingdings20 = new XFont("Wingdings", 20, XFontStyle.Regular);

        XPen penGray1 = new XPen(XColors.Gray, 0.25);
        /// <summary>
        /// PageIndex starts at zero and is incremented before each page is drawn, so the first
        /// footer reads "Page 1".
        /// </summary>
        int PageIndex;
        double MinX;
        double CurY;
        double MaxY;

        #endregion

        public PDF(string fileName)
        {
            this.fileName = fileName;
            if (File.Exists(this.fileName))
            {
                File.Delete(this.fileName);
            }

            document = new PdfDocument();
        }

        /// <summary>
        /// The header block is laid out in two columns, labels starting 30 points right of MinX and
        /// values 50 or 80 points further right. The title is set before NewPage because the page
        /// header prints it.
        /// </summary>
        public void WriteHeaderInfo(
              string testFileName
            , string testDate
            , string startTime
            , string endTime
            , string timeElapsed
            , string endResult
            , IEnumerable<UI.TestRunParts.DbModuleVersionItem_> databaseModuleVersions
            )
        {
            document.Info.Title = String.Format(
                  "SQL Tester - Report on Test {0} done on DB {1} at {2}"
                , testFileName, App.DBName, testDate);

            NewPage();

            PrintTextLeftAligned(fontArial14b, Brushes.Black, "SQL Test Report", MinX, CurY);
            CurY += 30;

            PrintLabelAndValue(fontArial10b, Brushes.Black, fontArial10, Brushes.Black, "Date"    , testDate   , 30, 80);
            // Start Time, End Time and Duration share a single row at offsets 30, 180 and 300.
            // CurY is restored after the first two, and only the Duration call advances the row by
            // 12.
            double saveTopY = CurY;
            PrintLabelAndValue(fontArial10b, Brushes.Black, fontArial10, Brushes.Black, "Start Time", startTime  , 30, 80); CurY = saveTopY;
            PrintLabelAndValue(fontArial10b, Brushes.Black, fontArial10, Brushes.Black, "End Time"  , endTime    , 180, 50); CurY = saveTopY;
            PrintLabelAndValue(fontArial10b, Brushes.Black, fontArial10, Brushes.Black, "Duration"  , timeElapsed, 300, 50);
            PrintLabelAndValue(fontArial10b, Brushes.Black, fontArial10, Brushes.Black, "Test File" , testFileName, 30, 80);
            PrintLabelAndValue(fontArial10b, Brushes.Black, fontArial10, Brushes.Black, "Executed by", String.Format("{0} @ {1}", App.UserName, Environment.MachineName), 30, 80);
            PrintLabelAndValue(fontArial10b, Brushes.Black, fontArial10, Brushes.Black, "DB Server", App.DBServer, 30, 80);
            PrintLabelAndValue(fontArial10b, Brushes.Black, fontArial10, Brushes.Black, "Database", App.DBName, 30, 80);
            if (databaseModuleVersions != null)
            {
                foreach (var moduleVersion in databaseModuleVersions)
                {
                    PrintLabelAndValue(fontArial9, Brushes.Gray, fontArial9, Brushes.Gray, string.Empty, string.Format("\"{0}\" ver. [{1}]", moduleVersion.DBModule, moduleVersion.Version), 30, 80);
                }
            }

            CurY += 5;
            // The match is exact and case-sensitive: "PASS" is dark green, "FAILED" dark red, and
            // any other text gray.
            var endResColor = String.Equals("PASS", endResult) ? Brushes.DarkGreen
                : String.Equals("FAILED", endResult) ? Brushes.DarkRed 
                    : Brushes.Gray; //other outcome result, if allowed
            PrintLabelAndValue(fontArial12, Brushes.Black, fontArial12b, endResColor, "Result", endResult, 30, 80);
            CurY += 5;
            gfx.DrawLine(penGray1, 30, CurY, 0.95 * page.Width, CurY);
            CurY += 10;
        }

        /// <summary>
        /// Draws one shaded block per test case: the key, name, optional description, and, for
        /// executed items, elapsed time, a pass or fail mark and any error message. If the block
        /// does not fit above MaxY, it starts a new page first.
        /// </summary>
        public void PrintTestCaseResult(UI.TestRunParts.TestCaseItem_ item)
        {
            // The description area begins 14 points below the block top and spans the width
            // between the name column and the time column. Its height stays 0 unless a description
            // exists.
            XRect r = new XRect(MinX + 60, CurY + 14, page.Width - 2 * MinX - 60 - 100, 0);
            var tf = new XTextFormatter(gfx);
            tf.Alignment = XParagraphAlignment.Justify;
            tf.LayoutRectangle = r;            
            tf.Font = fontArial8;
            if (!String.IsNullOrEmpty(item.TestCase.Description))
            {
                r.Height = 20;
            }

            string errorMsg = item.ErrorMessageText;
            // Example: with CurY 100 and a description, r spans 114 to 134, so blockHeight is 34 +
            // 5 = 39, or 34 + 25 = 59 when there is an error message. The extra 25 leaves room for
            // the error line drawn at r.Bottom + 5.
            double blockHeight = r.Bottom - CurY + (string.IsNullOrEmpty(errorMsg) ? 5 : 25);
            if (CurY >= (MaxY - blockHeight))
            {
                NewPage();
                // The block moves to the top of the new page, and the old page's graphics are gone.
                r.Y = CurY + 14;
                tf = new XTextFormatter(gfx);
                tf.Alignment = XParagraphAlignment.Justify;
            }
            
            // Executed and passed items get azure, executed failures light yellow, and unexecuted
            // items light gray.
            XBrush backgroundBrush =
                item.IsExecuted ?
                    item.IsPass ? XBrushes.Azure : XBrushes.LightGoldenrodYellow
                : XBrushes.LightGray;

            gfx.DrawRectangle(backgroundBrush, MinX, CurY, page.Width - 2 * MinX - 20, blockHeight);

            PrintTextLeftAligned(fontCourier12bold, Brushes.Black, item.TestCase.Key, MinX + 2, CurY + 2);
            PrintTextLeftAligned(fontArial10b, Brushes.Black, item.TestCase.Name, MinX + 60, CurY + 2);
            if (!String.IsNullOrEmpty(item.TestCase.Description))
            {
                tf.DrawString(item.TestCase.Description, fontArial8, Brushes.Gray, r);
            }

            if (item.IsExecuted)
            {
                PrintTextLeftAligned(fontArial9, Brushes.Black, item.TimeElapsed, page.Width - 2 * MinX - 30, CurY + 2);

                string checkResultMark =
                    item.IsExecuted ?
                              item.IsPass ? "\x00fe"
                                          : "\x00fd"
                          : string.Empty;

                XSolidBrush checkResultColor =
                    item.IsExecuted ?
                              item.IsPass ? XBrushes.DarkGreen
                                          : XBrushes.DarkRed
                          : XBrushes.Black
                          ;


                // The mark is a single Wingdings glyph picked by pass or fail and drawn just
                // inside the right margin.
                PrintTextLeftAligned(fontWingdings20, checkResultColor, checkResultMark, page.Width - MinX - 15, CurY);

                if (!String.IsNullOrEmpty(errorMsg))
                {
                    PrintTextLeftAligned(fontArial10b, Brushes.DarkRed, errorMsg, MinX + 60, r.Bottom + 5);
                }
            }
                      
            // A 5-point gap separates consecutive blocks.
            CurY += blockHeight + 5;
        }

        public void PrintDocumentEnding()
        {
        }

        /// <summary>
        /// Disposes the previous page's XGraphics before opening a new one, so only the current
        /// page is ever drawn on. It then draws the header band across the top 5% of the page and
        /// the footer band across the bottom 2.5%, both between 5% and 95% of the width. Finally it
        /// sets MinX, CurY and MaxY to the space between the two bands.
        /// </summary>
        private void NewPage()
        {
            PageIndex++;
            if (gfx != null)
            {
                gfx.Dispose();
            }

            page = document.AddPage();
            gfx = XGraphics.FromPdfPage(page);

            // Draw header:
            XRect r = new XRect(0.05 * page.Width, 0.0 * page.Height, 0.9 * page.Width, 0.05 * page.Height);
            gfx.DrawLine(penGray1, r.Left, r.Bottom, r.Right, r.Bottom);

            PrintTextLeftAligned(fontTimes9bold, XBrushes.Gray, document.Info.Title, r.Left, r.Bottom - 12);
            CurY = r.Bottom + 5;
            MinX = r.Left;

            //Draw footer
            r = new XRect(0.05 * page.Width, page.Height - 0.025 * page.Height, 0.9 * page.Width, 0.025 * page.Height);
            MaxY = r.Top - 5;
            gfx.DrawLine(penGray1, r.Left, r.Top - 5, r.Right, r.Top - 5);

            PrintTextRightAligned(fontTimes9bold, XBrushes.Gray, String.Format("Page {0}", PageIndex), r.Right, r.Top);
            PrintHyperlink(fontArial8, XBrushes.Blue, "http://sqltester.example/Product~SqlTester"  , "Created by SyteTo SQL Tester", r.Left, r.Top);

        }

        /// <summary>
        /// Saving happens only here, so a report that is never disposed leaves no file behind. The
        /// graphics context is released first, and then the document is saved and disposed.
        /// </summary>
        public void Dispose()
        {
            if (gfx != null)
            {
                gfx.Dispose();
            }
            document.Save(fileName);
            document.Dispose();
        }

        public void PrintTextLeftAligned(XFont font, XBrush brush, string text, double x0, double y0)
        {
            // The text is measured so the layout rectangle fits it exactly and its top-left corner
            // lands on (x0, y0).
            XSize textSize = gfx.MeasureString(text, font);
            XRect textRect = new XRect(x0, y0, textSize.Width, textSize.Height);
            gfx.DrawString(text, font, brush, textRect, XStringFormats.TopLeft);
        }

        public void PrintTextRightAligned(XFont font, XBrush brush, string text, double x0, double y0)
        {
            XSize textSize = gfx.MeasureString(text, font);
            // The rectangle is as wide as the text and ends at x0, so centring the text inside it
            // places its right edge on x0.
            XRect textRect = new XRect(x0 - textSize.Width, y0, textSize.Width, textSize.Height);
            gfx.DrawString(text, font, brush, textRect, XStringFormats.TopCenter);
        }

        public void PrintHyperlink( XFont font, XBrush brush, string url, string text, double x0, double y0)
        {
            if (font == null)
                throw new ArgumentNullException("Font was not provided!");

            XSize textSize = gfx.MeasureString(text, font);
            XRect textRect = new XRect(x0, y0, textSize.Width, textSize.Height);
            gfx.DrawString(text, font, brush, textRect, XStringFormats.TopCenter);
            // XGraphics coordinates are converted to default PDF page space because link
            // annotations are placed in page coordinates, not in the graphics' top-left-origin
            // coordinates.
            PdfRectangle link = new PdfRectangle(gfx.Transformer.WorldToDefaultPage(textRect));
            page.AddWebLink(link, url);
        }

        /// <summary>
        /// Prints a label and a value on the same line, the value columnWidth points to the right
        /// of the label, then moves CurY down by 12 for the next line.
        /// </summary>
        private void PrintLabelAndValue(XFont lblFont, XBrush lblBrush, XFont txtFont, XBrush txtBrush, string label, string text, double leftMargin, double columnWidth)
        {
            PrintTextLeftAligned(lblFont, lblBrush, label, MinX + leftMargin, CurY);
            PrintTextLeftAligned(txtFont, txtBrush, text , MinX + leftMargin + columnWidth, CurY);
            CurY += 12;
        }

    }
}
