/*
 * Describes a named sign with its messages and turns them into dot-column data. GenerateSignBitmap
 * lays the cropped glyphs of one message line side by side on an 11-row white bitmap, one blank
 * column apart. Export writes every message line by line to a text file through MyStreamWriter. It
 * packs each line bitmap with FontInfo.GenerateBitmapIntArray and ends with the writer's CRC.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace NorleRio
{
    [Serializable]
    public class SignInfo
    {
        public string Name;
        public List<SignMesg> signMesgs;
        /// <summary>
        /// Number of blank columns added to a scrolling line when addScrollSpace is set.
        /// </summary>
        public int SignLength = 48;
        public string FontName;
        public SignInfo()
        {
            signMesgs = new List<SignMesg>();
        }
        public Bitmap GenerateSignBitmap(SignMesg signMesg, FontInfo f, int line, bool addScrollSpace)
        {
            // Starts at -1 because there is one blank column fewer than characters. Every
            // character adds its column, known or not, as the draw loops below advance.
            int width = -1;
            string lineText = signMesg.Lines[line];
            foreach (char c in lineText)
            {
                width++;
                CharacterGenerationInfo cgi = f.FindByCharacter(c);
                if (cgi != null)
                {
                    // For example, "AB" with glyphs 5 and 4 wide gives -1 + 1 + 5 + 1 + 4 = 10,
                    // the two glyphs plus one gap.
                    width += cgi.bitmapToGenerate.Width;
                }
            }
            // Empty or unknown text could give a width under one, which Bitmap rejects, so the width
            // is kept at one or more.
            if (width < 1) width = 1;
            // This is for scrolling text only.
            if (signMesg.signType == SignType.Scrolling)
            {
                if (addScrollSpace)
                {
                    // Left-to-right text leaves these columns blank at the end, while
                    // right-to-left text starts drawing at SignLength so the blank columns come
                    // first.
                    width += SignLength;
                }
            }
            Bitmap b = new Bitmap(width, 11);
            b.FillBitmap(Color.White);
            int xPos = 0;
            if (signMesg.signType == SignType.Scrolling)
            {
                if (signMesg.RightToLeft)
                {
                    if (addScrollSpace && width > SignLength)
                    {
                        xPos = SignLength;
                    }
                }
            }
            if (signMesg.RightToLeft)
            {
                // Characters are drawn from last to first, so the string's final character lands
                // at the left.
                for (int ncChar = lineText.Length - 1; ncChar >= 0; ncChar--)
                {
                    CharacterGenerationInfo cgi = f.FindByCharacter(lineText[ncChar]);
                    if (cgi != null)
                    {
                        b.AddBitmap(cgi.bitmapToGenerate, xPos);
                        xPos += cgi.bitmapToGenerate.Width;
                    }
                    // Unknown characters still advance one column, matching the width count above.
                    xPos++;
                }
            }
            else
            {
                foreach (char c in lineText)
                {
                    CharacterGenerationInfo cgi = f.FindByCharacter(c);
                    if (cgi != null)
                    {
                        b.AddBitmap(cgi.bitmapToGenerate, xPos);
                        xPos += cgi.bitmapToGenerate.Width;
                    }
                    xPos++;
                }
            }
            BitmapBorder bb = new BitmapBorder();
            b.calcMinHeight(bb);
            // A line whose lowest content row is under 9 gets Shift(false) once per half of the
            // spare rows, so bottomY 6 gives (10 - 6) / 2 = 2 calls.
            if (bb.bottomY < 9)
            {
                int difference = (10 - bb.bottomY) / 2;
                for (int i = 0; i < difference; i++)
                {
                    b.Shift(false);
                }
            }
            return b;
        }

        public string Export(string destPath, FontInfo f)
        {
            string ret = string.Empty;
            MyStreamWriter myStreamWriter = null;

            try
            {
                // The file is named after the sign inside destPath, joined with a backslash.
                myStreamWriter = new MyStreamWriter(string.Format("{0}\\{1}.txt", destPath, this.Name));
                int numberToDisplay = 1;
                foreach (SignMesg s in this.signMesgs)
                {
                    // Header for each message: R for rolling or S otherwise, then R or L for
                    // direction, then the message number from 1. The first scrolling left-to-right
                    // message gives "PSL1,".
                    myStreamWriter.Write(string.Format("P{0}{1}{2},", s.signType == SignType.Rolling ? "R" : "S", s.RightToLeft ? "R" : "L", numberToDisplay));
                    // Rolling messages export all three lines and any other type only the first.
                    int numberOfLines = s.signType == SignType.Scrolling ? 1 : 3;
                    for (int nLine = 0; nLine < numberOfLines; nLine++)
                    {
                        int ncInt = 0;
                        // No scroll space is added, so the exported columns hold only the text.
                        Bitmap b = GenerateSignBitmap(s, f, nLine, false);
                        int[] intArray = f.GenerateBitmapIntArray(b);
                        b.Dispose();
                        if (nLine == 0)
                        {
                            // Only the first line's column count follows the header.
                            myStreamWriter.WriteLine(intArray.Length);
                        }
                        while (ncInt < intArray.Length)
                        {
                            List<string> fields = new List<string>();
                            fields.Add(string.Format("D{0}", nLine + 1));
                            // Each record holds at most 20 values, so 45 columns on the first line
                            // give D1 records of 20, 20 and 5 values.
                            for (int j = 0; j < 20 && ncInt < intArray.Length; j++)
                            {
                                fields.Add(intArray[ncInt++].ToString());
                            }
                            myStreamWriter.WriteLine(string.Join(",", fields));
                        }
                    }
                    numberToDisplay++;
                }
                // The CRC is read before this line is written, so it covers only the text written
                // earlier.
                myStreamWriter.WriteLine(string.Format("C{0}", myStreamWriter.crc));
            }
            catch (Exception ex)
            {
                // Any failure ends the export and its message is returned, while an empty string
                // means success; the finally block closes the writer either way.
                ret = ex.Message;
            }
            finally
            {
                if (myStreamWriter != null)
                {
                    myStreamWriter.Close();
                }
            }
            return ret;
        }

    }
}
