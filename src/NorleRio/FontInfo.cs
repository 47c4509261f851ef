/*
 * Keeps a font and a list of per-character glyph records, renders glyphs for the new characters of
 * a text, crops them all to one shared box, and packs bitmap columns into integers.
 * GenerateFromString drives the rendering. It adds missing characters, measures a canvas big
 * enough for every character, and draws new glyphs. It then merges all glyph borders into one box
 * and crops each glyph with Manipulate. GenerateIntArray and GenerateBitmapIntArray then read the
 * cropped bitmaps, with black pixels as set bits.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace NorleRio
{
    [Serializable]
    public class FontInfo
    {
        public Font font;
        /// <summary>
        /// Entries are only added by GenerateFromString when no match exists, so each character
        /// appears once there; FindByCharacter returns the first match.
        /// </summary>
        public List<CharacterGenerationInfo> characters = new List<CharacterGenerationInfo>();
        public int LCID;

        /// <summary>
        /// Passed to Manipulate for every glyph crop.
        /// </summary>
        public int WidthOfSpace = 2;
        /// <summary>
        /// Predicate for character matching
        /// </summary>
        private Predicate<CharacterGenerationInfo> ByCharacter(char c)
        {
            // The lambda captures c, so each call yields a predicate for that one character.
            return (CharacterGenerationInfo cgi) => { return cgi.character == c; };
        }

    
        /// <summary>
        /// Matches a character by finding a corresponding cgi object in the characters list.
        /// </summary>
        public CharacterGenerationInfo FindByCharacter(char c)
        {
            // List.Find returns null when no entry matches, and callers skip such characters.
            return characters.Find(ByCharacter(c));
        }

        /// <summary>
        /// Packs the cropped glyphs of s into one column list, in reverse string order when
        /// rightToLeft is set. Each known character gives one int per column plus a trailing 0
        /// column as a gap, while characters with no entry add nothing, not even the gap. For
        /// example, glyphs 3 and 2 wide give 3 + 1 + 2 + 1 = 7 values.
        /// </summary>
        public int[] GenerateIntArray(string s, bool rightToLeft)
        {
            List<int> intList = new List<int>();
            int index = rightToLeft ? s.Length - 1 : 0;
            for (; rightToLeft ? index >= 0 : index < s.Length; )
            {
                char c = s[index];
                CharacterGenerationInfo cgi = this.FindByCharacter(c);
                if (cgi != null)
                {
                    for (int col = 0; col < cgi.bitmapToGenerate.Width; col++)
                    {
                        int value = 0;
                        int setter = 1;
                        // Row 0 is bit 0 and each further row doubles setter, so black at rows 0
                        // and 2 gives 1 | 4 = 5. After 32 rows setter has shifted to 0, so rows
                        // from 32 on add no bits.
                        for (int row = 0; row < cgi.bitmapToGenerate.Height; row++)
                        {
                            Color pix = cgi.bitmapToGenerate.GetPixel(col, row);
                            // Colors are compared by ARGB because Color equality also compares the
                            // known-color name, so a pixel read back by GetPixel never equals the
                            // named Color.Black.
                            if (pix.ToArgb() == Color.Black.ToArgb())
                            {
                                value |= setter;
                            }
                            setter <<= 1;
                        }
                        intList.Add(value);
                    }
                    intList.Add(0);
                }

                if (rightToLeft)
                {
                    index--;
                }
                else
                {
                    index++;
                }
            }
            return intList.ToArray();
        }


        /// <summary>
        /// Same packing as GenerateIntArray but for one whole bitmap, giving one int per column
        /// with no gap columns; Export uses it on each sign line.
        /// </summary>
        public int[] GenerateBitmapIntArray(Bitmap b)
        {
            List<int> intList = new List<int>();
            for (int col = 0; col < b.Width; col++)
            {
                int value = 0;
                int setter = 1;
                for (int row = 0; row < b.Height; row++)
                {
                    Color p = b.GetPixel(col, row);
                    if (p.ToArgb() == Color.Black.ToArgb())
                    {
                        value |= setter;
                    }
                    setter <<= 1;
                }
                intList.Add(value);
            }
            return intList.ToArray();
        }

        /// <summary>
        /// Appends styles in a fixed order, so a font named X that is bold and italic gives "X Bold
        /// Italic".
        /// </summary>
        public static string GetFontName(Font f)
        {
            string ret = f.Name;
            if (f.Bold)
            {
                ret += " Bold";
            }
            if (f.Italic)
            {
                ret += " Italic";
            }
            return ret;
        }
        public override string ToString()
        {
            return FontInfo.GetFontName(this.font);
        }

        /// <summary>
        /// Generates character maps from the text in the string
        /// </summary>
        public bool GenerateFromString(string text, bool generateAll)
        {
            // Only characters not yet listed are added, so a text with repeats creates one entry
            // per distinct character.
            foreach (char c in text)
            {
                if (characters.Find(ByCharacter(c)) == null)
                {
                    characters.Add(new CharacterGenerationInfo(c));
                }
            }

            // Measured over every listed character, not just new ones, so all canvases share one
            // size that fits the largest width and the largest height.
            Rectangle destRect = this.getLargestBitmapFromCharInfo();
            foreach (CharacterGenerationInfo cgi in characters)
            {
                // Unless generateAll is set, characters already cut keep their bitmaps, so edits
                // to them survive.
                if (cgi.NewlyGenerated || generateAll)
                {
                    cgi.bitmapOriginal = new Bitmap(destRect.Width, destRect.Height);
                    cgi.bitmapOriginal.CharacterToBitmap(cgi.character, font);
                }
            }

            // Reads bitmapOriginal of every listed character, so each one needs a rendered bitmap
            // by this point; the box is the union of all glyph borders.
            BitmapBorder commonBorder = this.findTightestCommonBitmapBorder();

            bool anyFailed = false;
            foreach (CharacterGenerationInfo cgi in characters)
            {
                if (cgi.NewlyGenerated || generateAll)
                {
                    // Every glyph is cut with the same common box and the canvas height.
                    cgi.bitmapToGenerate = cgi.bitmapOriginal.Manipulate(commonBorder, WidthOfSpace, cgi.bitmapOriginal.Height); 
                    if (cgi.bitmapToGenerate == null)
                    {
                        anyFailed = true;
                        // The loop stops at the first failed crop. Entries already cut keep their
                        // new bitmaps and are marked done, while the rest stay NewlyGenerated and
                        // are retried on a later call.
                        break;
                    }
                    cgi.height = cgi.bitmapToGenerate.Height;
                    cgi.width = cgi.bitmapToGenerate.Width;
                    cgi.NewlyGenerated = false;
                }
            }

            return !anyFailed;
        }

        /// <summary>
        /// after generating the character map, populates the algorithm info separately
        /// </summary>
        private void populateFontInfoFromCharacters()
        {
            // Entries without a cropped bitmap keep their stored width and height.
            if (characters.Count == 0)
            {
                return;
            }
            foreach (CharacterGenerationInfo cgi in characters)
            {
                if (cgi.bitmapToGenerate != null)
                {
                    cgi.height = cgi.bitmapToGenerate.Height;
                    cgi.width = cgi.bitmapToGenerate.Width;
                }
            }
        }

        /// <summary>
        /// Takes the largest width and the largest height separately, so the result can be larger
        /// than any one character's measure; an empty list gives a 0 by 0 rectangle at the origin.
        /// </summary>
        public Rectangle getLargestBitmapFromCharInfo()
        {
            Rectangle rectSize = new Rectangle(0, 0, 0, 0);
            foreach (CharacterGenerationInfo cgi in characters)
            {
                string text = cgi.character.ToString();
                Size sz = TextRenderer.MeasureText(text, font);
                rectSize.Height = Math.Max(rectSize.Height, sz.Height);
                rectSize.Width = Math.Max(rectSize.Width, sz.Width);
            }

            return rectSize;
        }

        private BitmapBorder findTightestCommonBitmapBorder()
        {
            // Top and left start at Int32.MaxValue and bottom and right at 0, so the first border
            // replaces them through Min and Max; an empty list returns these start values.
            BitmapBorder commonBorder = new BitmapBorder();
            foreach (CharacterGenerationInfo cgi in characters)
            {
                BitmapBorder thisBorder = new BitmapBorder();
                cgi.bitmapOriginal.getBorder(thisBorder);
                commonBorder.leftX = Math.Min(thisBorder.leftX, commonBorder.leftX);
                commonBorder.topY = Math.Min(thisBorder.topY, commonBorder.topY);
                commonBorder.rightX = Math.Max(thisBorder.rightX, commonBorder.rightX);
                commonBorder.bottomY = Math.Max(thisBorder.bottomY, commonBorder.bottomY);
            }

            return commonBorder;
        }
    }
}
