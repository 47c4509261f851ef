/*
 * Tests how FontInfo turns a font into 11-row glyph bitmaps and packs them into column values.
 * MakeFont builds glyphs from DejaVu Sans at the given size and fails the test if generation
 * fails; these tests and SignInfoTests use it. Columns turns a glyph into one integer per column,
 * so the expected packings are built from the bitmaps themselves.
 */
using System.Drawing;
using System.Linq;
using NorleRio;
using Xunit;

namespace RoadAlertManager.Tests
{
    public class FontInfoTests
    {
        internal static FontInfo MakeFont(string text, float size)
        {
            FontInfo fontInfo = new FontInfo();
            fontInfo.font = new Font("DejaVu Sans", size);
            Assert.True(fontInfo.GenerateFromString(text, false));
            return fontInfo;
        }

        /// <summary>
        /// The glyph's columns packed with the top row as bit 0.
        /// </summary>
        static int[] Columns(Bitmap b)
        {
            // A column lit at rows 0 and 2 gives 1 + 4 = 5, and an empty column gives 0.
            return Enumerable.Range(0, b.Width).Select(x => Enumerable.Range(0, b.Height)
                .Where(y => b.GetPixel(x, y).ToArgb() == Color.Black.ToArgb()).Sum(y => 1 << y)).ToArray();
        }

        [Fact]
        public void GenerateIntArrayPacksGlyphsWithSeparatorsInReadingOrder()
        {
            FontInfo fontInfo = MakeFont("HE", 12);
            int[] h = Columns(fontInfo.FindByCharacter('H').bitmapToGenerate);
            int[] e = Columns(fontInfo.FindByCharacter('E').bitmapToGenerate);

            // Each glyph is followed by one 0 separator column; with true the characters come in
            // reverse order, E before H.
            Assert.Equal(h.Concat(new[] { 0 }).Concat(e).Concat(new[] { 0 }), fontInfo.GenerateIntArray("HE", false));
            Assert.Equal(e.Concat(new[] { 0 }).Concat(h).Concat(new[] { 0 }), fontInfo.GenerateIntArray("HE", true));
        }

        [Fact]
        public void GenerateFromStringMakesElevenRowGlyphsAtTheDefaultSize()
        {
            FontInfo fontInfo = MakeFont("HELO 12", 8.25f);
            Assert.All(fontInfo.characters, cgi => Assert.Equal(11, cgi.bitmapToGenerate.Height));
            // At least one column of H is non-zero, so the glyph isn't blank.
            Assert.Contains(Columns(fontInfo.FindByCharacter('H').bitmapToGenerate), value => value != 0);

            // A font whose canvas is under 11 rows gives no glyph.
            FontInfo tiny = new FontInfo();
            tiny.font = new Font("DejaVu Sans", 4);
            Assert.False(tiny.GenerateFromString("H", false));
        }

        [Fact]
        public void GlyphsSpanningMoreThanElevenRowsAreCutToElevenAndLayOut()
        {
            // É and Q are the characters here that can span more than 11 rows, yet each glyph and
            // the line laid out from them are still 11 rows tall.
            FontInfo fontInfo = MakeFont("ÉQHE", 12);
            Assert.All(fontInfo.characters, cgi => Assert.Equal(11, cgi.bitmapToGenerate.Height));
            SignMesg mesg = new SignMesg();
            mesg.Lines[0] = "QÉ";
            Assert.Equal(11, new SignInfo().GenerateSignBitmap(mesg, fontInfo, 0, true).Height);
        }

        [Fact]
        public void EditedGlyphsAreKeptWhenCharactersAreAddedAndRemadeWhenAllAre()
        {
            FontInfo fontInfo = MakeFont("HE", 8.25f);
            Bitmap edited = fontInfo.FindByCharacter('H').bitmapToGenerate;
            // Changing the glyph in place is how an edit made in the editor reaches it.
            edited.SetPixel(0, 0, Color.Black);

            // Adding L with false keeps H's very bitmap object, edit and all.
            Assert.True(fontInfo.GenerateFromString("L", false));
            Assert.Same(edited, fontInfo.FindByCharacter('H').bitmapToGenerate);
            Assert.NotNull(fontInfo.FindByCharacter('L').bitmapToGenerate);

            // An empty string with true remakes every existing glyph, so the edited dot is gone.
            Assert.True(fontInfo.GenerateFromString("", true));
            Assert.NotEqual(Color.Black.ToArgb(), fontInfo.FindByCharacter('H').bitmapToGenerate.GetPixel(0, 0).ToArgb());
        }
    }
}
