/*
 * Tests how SignInfo lays messages out as bitmaps and writes them to a file. Mesg builds a message
 * from its type, direction and lines, and ColumnIsBlank checks a bitmap column for black pixels.
 * Crc16Arc repeats the checksum that ends the exported file, so the test can check the last line.
 * The glyphs come from FontInfoTests.MakeFont.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using NorleRio;
using Xunit;

namespace RoadAlertManager.Tests
{
    public class SignInfoTests
    {
        static SignMesg Mesg(SignType signType, bool rightToLeft, params string[] lines)
        {
            SignMesg mesg = new SignMesg();
            mesg.signType = signType;
            mesg.RightToLeft = rightToLeft;
            // Copies the given lines from slot 0, so slots not given keep what a new SignMesg
            // holds.
            lines.CopyTo(mesg.Lines, 0);
            return mesg;
        }

        static bool ColumnIsBlank(Bitmap b, int x)
        {
            return Enumerable.Range(0, b.Height).All(y => b.GetPixel(x, y).ToArgb() != Color.Black.ToArgb());
        }

        [Fact]
        public void GenerateSignBitmapAddsTheScrollLeadIn()
        {
            FontInfo fontInfo = FontInfoTests.MakeFont("HEL", 8.25f);
            SignInfo sign = new SignInfo();
            SignMesg mesg = Mesg(SignType.Scrolling, true, "HEL");

            // false gives the bare text; true puts SignLength blank columns before it for a
            // scrolling message, as the checks below show.
            Bitmap plain = sign.GenerateSignBitmap(mesg, fontInfo, 0, false);
            Bitmap scrolling = sign.GenerateSignBitmap(mesg, fontInfo, 0, true);
            Assert.Equal(11, scrolling.Height);
            Assert.Equal(plain.Width + sign.SignLength, scrolling.Width);
            Assert.True(Enumerable.Range(0, sign.SignLength).All(x => ColumnIsBlank(scrolling, x)));
            // The first column after the lead-in holds ink, so the text starts right there.
            Assert.False(ColumnIsBlank(scrolling, sign.SignLength));
        }

        [Fact]
        public void GenerateSignBitmapCentresShortGlyphs()
        {
            FontInfo fontInfo = FontInfoTests.MakeFont("-", 8.25f);
            Bitmap glyph = fontInfo.FindByCharacter('-').bitmapToGenerate;
            BitmapBorder glyphBorder = new BitmapBorder();
            glyph.getBorder(glyphBorder);
            // A hyphen ends above row 9, which leaves room below it to show the centring.
            Assert.True(glyphBorder.bottomY < 9);

            Bitmap line = new SignInfo().GenerateSignBitmap(Mesg(SignType.Rolling, false, "-", "", ""), fontInfo, 0, true);
            BitmapBorder lineBorder = new BitmapBorder();
            line.getBorder(lineBorder);
            // The glyph moves down by half the rows left below it, rounded down: a glyph ending at
            // row 6 ends at 6 + (10 - 6) / 2 = 8 in the line.
            Assert.Equal(glyphBorder.bottomY + (10 - glyphBorder.bottomY) / 2, lineBorder.bottomY);
        }

        static ushort Crc16Arc(string text)
        {
            // These are the same reflected 0xA001 steps as NorleRio.CRC16, run over the ASCII
            // bytes and starting from 0.
            int crc = 0;
            foreach (byte b in Encoding.ASCII.GetBytes(text))
            {
                crc ^= b;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1;
                }
            }
            return (ushort)crc;
        }

        [Fact]
        public void ExportWritesHeadersDataRowsAndTheCrcOfTheTextBeforeIt()
        {
            FontInfo fontInfo = FontInfoTests.MakeFont("HELO WRD", 8.25f);
            SignInfo sign = new SignInfo();
            sign.Name = "Sign1";
            sign.signMesgs.Add(Mesg(SignType.Scrolling, false, "HELLO WORLD"));
            sign.signMesgs.Add(Mesg(SignType.Rolling, true, "HE", "LO", "OLD"));
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);

            // An empty string means the file was written.
            Assert.Equal("", sign.Export(folder, fontInfo));
            string[] lines = File.ReadAllLines(Path.Combine(folder, "Sign1.txt"));
            Directory.Delete(folder, true);

            // The scrolling header must carry the number of columns of the bare line.
            int scrollingColumns = fontInfo.GenerateBitmapIntArray(sign.GenerateSignBitmap(sign.signMesgs[0], fontInfo, 0, false)).Length;
            // The first message, scrolling and left to right, heads the file as PSL1 with its
            // column count; the second, rolling and right to left, gets a single PRR2 row.
            Assert.Equal("PSL1," + scrollingColumns, lines[0]);
            Assert.Equal(1, lines.Count(l => l.StartsWith("PRR2,")));
            // Data rows hold at most 21 comma fields, so the data runs over several rows, at least
            // up to D3.
            Assert.True(lines.Where(l => l.StartsWith("D")).All(l => l.Split(',').Length <= 21));
            Assert.Contains(lines, l => l.StartsWith("D3,"));
            // The last line is C followed by the checksum, in decimal, of every earlier line
            // joined with no line breaks.
            Assert.Equal("C" + Crc16Arc(string.Concat(lines.Take(lines.Length - 1))), lines.Last());
            // "123456789" giving 0xBB3D ties the helper to the standard CRC-16/ARC check value.
            Assert.Equal(0xBB3D, Crc16Arc("123456789"));
        }

        [Fact]
        public void ExportIntoAMissingFolderReturnsTheError()
        {
            SignInfo sign = new SignInfo();
            sign.Name = "Sign1";
            // A folder that doesn't exist makes Export return an error text rather than throw.
            Assert.NotEqual("", sign.Export(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()), new FontInfo()));
        }
    }
}
