using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Text;
using System.Drawing.Drawing2D;

namespace NorleRio
{
    /// <summary>
    /// Pixel helpers for sign glyphs. Only exact opaque black (ARGB equal to Color.Black) counts as
    /// a set pixel; any other colour, including near-black, is treated as empty.
    /// </summary>
    public static class BitmapExtensions
    {
        #region PUBLIC

        /// <summary>
        /// Test if a row in a bitmap is empty
        /// </summary>
        /// <param name="bitmap">bitmap to test</param>
        /// <param name="row">row number (0..Height)</param>
        /// <returns>true if row is empty</returns>
        static public bool RowIsEmpty(this Bitmap bitmap, int row)
        {
            for (int i = 0; i < bitmap.Width; i++)
            {
                Color pix = bitmap.GetPixel(i, row);
                if (pix.ToArgb() == Color.Black.ToArgb())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Test if a column in a bitmap is empty
        /// </summary>
        /// <param name="bitmap">bitmap to test</param>
        /// <param name="column">column number (0..Width)</param>
        /// <returns>true if column is empty</returns>
        static public bool ColumnIsEmpty(this Bitmap bitmap, int column)
        {
            for (int i = 0; i < bitmap.Height; i++)
            {
                Color pix = bitmap.GetPixel(column, i);
                if (pix.ToArgb() == Color.Black.ToArgb())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Put a character in a bitmap
        /// </summary>
        /// <param name="outputBitmap">bitmap to put the character in</param>
        /// <param name="character">character to be put in the bitmap</param>
        /// <param name="font">font</param>
        static public void CharacterToBitmapOld(this Bitmap outputBitmap, char character, Font font)
        {
            string str = character.ToString();
            Graphics gr = Graphics.FromImage(outputBitmap);
            gr.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
            gr.SmoothingMode = SmoothingMode.AntiAlias;
            var bitmapRect = new Rectangle(0, 0, outputBitmap.Width, outputBitmap.Height);

            // The top 11 rows of the bitmap.
            var topRowsRect = new Rectangle(0, 0, outputBitmap.Width, 11);
            var format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center; // Vertical alignment

            Point[] destinationPoints =
            {
                new Point(0, 0)                  // destination for upper-left point of original
                , new Point(outputBitmap.Width, 0) // destination for upper-right point of original
                , new Point(0, 11)               // destination for lower-left point of original
            };

            // Maps the whole bitmap rectangle onto the top 11 rows, so the centred glyph is
            // squeezed vertically into 11 pixels.
            gr.Transform = new Matrix(bitmapRect, destinationPoints);

            Brush b = new SolidBrush(Control.DefaultBackColor);
            // Clears only the top 11 rows to the control background colour, which is not black, so
            // those rows read as empty.
            gr.FillRectangle(b, topRowsRect);
            b.Dispose();
            gr.DrawString(str, font, Brushes.Black, bitmapRect, format);

            gr.Dispose();
        }

        /// <summary>
        /// Put a character in a bitmap
        /// </summary>
        /// <param name="outputBitmap">bitmap to put the character in</param>
        /// <param name="character">character to be put in the bitmap</param>
        /// <param name="font">font</param>
        static public void CharacterToBitmap(this Bitmap outputBitmap, char character, Font font)
        {
            string str = character.ToString();
            Graphics gr = Graphics.FromImage(outputBitmap);
            // Single-bit grid-fit text gives pure black pixels with no anti-aliased greys, which
            // the exact black tests rely on. SmoothingMode affects shapes, not text.
            gr.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
            gr.SmoothingMode = SmoothingMode.AntiAlias;
            // Draws at a fixed 11-pixel height no matter what size the font argument has, and
            // keeps only its family and style. The temporary font is disposed once drawn.
            var pixelFont = new Font(font.FontFamily, 11, font.Style, GraphicsUnit.Pixel);
            gr.DrawString(str, pixelFont, Brushes.Black, new PointF(0, 0));
            pixelFont.Dispose();

            gr.Dispose();
        }

        /// <summary>
        /// Fill bitmap with a color
        /// </summary>
        /// <param name="outputBitmap">bitmap to be filled</param>
        /// <param name="color">color to fill the bitmap with</param>
        static public void FillBitmap(this Bitmap outputBitmap, Color color)
        {
            Graphics gr = Graphics.FromImage(outputBitmap);
            var bitmapRect = new Rectangle(0, 0, outputBitmap.Width, outputBitmap.Height);
            Brush b = new SolidBrush(color);
            gr.FillRectangle(b, bitmapRect);
            b.Dispose();

            gr.Dispose();
        }

        /// <summary>
        /// Add one bitmap to another
        /// </summary>
        /// <param name="outputBitmap">Bitmap where result is drawn</param>
        /// <param name="srcBitmap">Bitmap to add</param>
        /// <param name="startColumn">column to start at</param>
        static public void AddBitmap(this Bitmap outputBitmap, Bitmap srcBitmap, int startColumn)
        {
            // Only black source pixels are copied, so this is an OR onto the output and never
            // clears pixels. startColumn + x must stay inside the output width, or SetPixel
            // throws.
            for (int y = 0; y < srcBitmap.Height; y++)
            {
                for (int x = 0; x < srcBitmap.Width; x++)
                {
                    Color pix = srcBitmap.GetPixel(x, y);
                    if (pix.ToArgb() == Color.Black.ToArgb())
                    {
                        outputBitmap.SetPixel(startColumn + x, y, Color.Black);
                    }
                }
            }
        }

        /// <summary>
        /// Crop bitmap
        /// </summary>
        /// <param name="bitmap">bitmap to be cropped</param>
        /// <returns>cropped bitmap</returns>
        static public Bitmap Crop(this Bitmap bitmap)
        {
            var border = new BitmapBorder();
            bitmap.getBorder(border);

            Rectangle sourceRectangle;
            // A blank bitmap leaves rightX at -1. Clone needs a non-empty rectangle, so it returns
            // a 1x1 copy of the top-left pixel.
            if (border.rightX == -1)
            {
                sourceRectangle = new Rectangle(0, 0, 1, 1);
            }
            else
            {
                sourceRectangle = new Rectangle(border.leftX, border.topY, border.rightX - border.leftX + 1,
                    border.bottomY - border.topY + 1);
            }
            return bitmap.Clone(sourceRectangle, bitmap.PixelFormat);
        }

        /// <summary>
        /// Set size of a bitmap. Note that the bitmap is first cropped
        /// </summary>
        /// <param name="inputBitmap">bitmap to be resized</param>
        /// <param name="size">new size</param>
        static public Bitmap SetSize(this Bitmap inputBitmap, Size size)
        {
            // Crops to the black content first, so the content lands at the top-left. Anything
            // larger than size is clipped rather than scaled down, because the destination
            // rectangle is capped at size and not the source.
            var croppedBitmap = inputBitmap.Crop();

            // The new bitmap starts transparent, not white. Only exact black counts as set, so
            // that does not affect the other helpers here.
            var outputBitmap = new Bitmap(size.Width, size.Height);
            Graphics gr = Graphics.FromImage(outputBitmap);
            Rectangle destRect = new Rectangle(0, 0, croppedBitmap.Width, croppedBitmap.Height);
            if (destRect.Width > size.Width)
                destRect.Width = size.Width;
            if (destRect.Height > size.Height)
                destRect.Height = size.Height;

            gr.DrawImage(croppedBitmap, destRect);
            gr.Dispose();
            croppedBitmap.Dispose();
            return outputBitmap;
        }

        /// <summary>
        /// Manipulate a bitmap to make it the same height  and width as the other bitmaps being read
        /// </summary>
        /// <param name="bitmapOriginal">bitmap to be manipulated</param>
        /// <param name="tightestCommonBorder">specification of height and with for all bitmaps in bitmap file</param>
        /// <param name="minWidth">minimal border width</param>
        /// <param name="minHeight">minimal border height</param>
        static public Bitmap Manipulate(this Bitmap bitmapOriginal, BitmapBorder tightestCommonBorder, int minWidth, int minHeight)
        {
            var border = new BitmapBorder();
            bitmapOriginal.getBorder(border);

            // ** if no characters are present
            if ((border.rightX - border.leftX) + 1 < 0)
            {
                border.leftX = 0;
                border.rightX = minWidth - 1;
            }

            if ((border.bottomY - border.topY) + 1 < 0)
            {
                border.topY = 0;
                border.bottomY = minHeight - 1;
            }


            // ** Border height equalizer ********************
            border.topY = tightestCommonBorder.topY;
            border.bottomY = tightestCommonBorder.bottomY;
            // Sets bottomY 10 rows past topY whenever the span is not 11 rows, so the cloned
            // height is always 11 pixels.
            if (border.bottomY - border.topY != 10)
            {
                border.bottomY = 10 + border.topY;
            }
            // A window that runs past the last row is moved up to the last 11 rows.
            if (border.bottomY >= bitmapOriginal.Height)
            {
                border.topY = bitmapOriginal.Height - 11;
                border.bottomY = bitmapOriginal.Height - 1;
            }

            // ** Border width equalizer *********************
            if (border.rightX - border.leftX > 16)
            {
                border.rightX = 15 + border.leftX;
            }

            // Returns null instead of cloning when no 11-row window fits, that is when the bitmap
            // is under 11 rows high. Callers must handle a null result.
            if (border.topY < 0)
            {
                return null;
            }

            // The width and height are inclusive, hence the +1 on each.
            Rectangle sourceRectangle = new Rectangle(border.leftX, border.topY, border.rightX - border.leftX + 1,
                border.bottomY - border.topY + 1);
            return bitmapOriginal.Clone(sourceRectangle, bitmapOriginal.PixelFormat);
        }


        /// <summary>
        /// Get border around a bitmap
        /// </summary>
        static public bool getBorder(this Bitmap bitmap, BitmapBorder border)
        {
            //** Get the left border and right border
            border.leftX = 0;
            while (border.leftX < bitmap.Width)
            {
                if (!bitmap.ColumnIsEmpty(border.leftX))
                {
                    break;
                }
                border.leftX++;
            }
            border.rightX = bitmap.Width - 1;
            while (border.rightX >= 0)
            {
                if (!bitmap.ColumnIsEmpty(border.rightX))
                {
                    break;
                }
                border.rightX--;
            }

            //** Get the top and bottom border
            border.topY = 0;
            while (border.topY < bitmap.Height)
            {
                if (!bitmap.RowIsEmpty(border.topY))
                {
                    break;
                }
                border.topY++;
            }
            border.bottomY = bitmap.Height - 1;
            while (border.bottomY >= 0)
            {
                if (!bitmap.RowIsEmpty(border.bottomY))
                {
                    break;
                }
                border.bottomY--;
            }
            // Returns false only when no column holds a black pixel. In that case leftX = Width,
            // rightX = -1, topY = Height and bottomY = -1.
            return (border.rightX != -1);
        }

        /// <summary>
        /// Try to adjust the minimal height of a border
        /// </summary>
        /// <param name="bitmap">bitmap to use to adjust the height</param>
        /// <param name="border">border to be adjusted</param>
        static public void calcMinHeight(this Bitmap bitmap, BitmapBorder border)
        {
            // ** Get the top and bottom border
            for (int i = 0; i < bitmap.Height; i++)
            {
                if (!bitmap.RowIsEmpty(i))
                {
                    if (i < border.topY)
                    {
                        border.topY = i;
                    }
                    break;
                }
            }
            for (int i = bitmap.Height - 1; i >= 0; i--)
            {
                if (!bitmap.RowIsEmpty(i))
                {
                    if (i > border.bottomY)
                    {
                        border.bottomY = i;
                    }
                    break;
                }
            }
        }

        static public bool[,] ImageToBitArray(this Bitmap bitmap)
        {
            // The array is indexed [row, col], that is [y, x], while GetPixel takes (x, y).
            var bits = new bool[bitmap.Height, bitmap.Width];

            for (int col = 0; col < bitmap.Width; col++)
            {
                for (int row = 0; row < bitmap.Height; row++)
                {
                    Color pix = bitmap.GetPixel(col, row);
                    if (pix.ToArgb() == Color.Black.ToArgb())
                    {
                        bits[row, col] = true;
                    }
                }
            }
            return bits;
        }

        /// <summary>
        /// Moves every column by one row. The row shifted out is dropped. After the refill with
        /// white, the vacated edge row stays white: the bottom row when shifting up, the top row
        /// when shifting down.
        /// </summary>
        static public void Shift(this Bitmap bitmap, bool shiftUp)
        {
            // Takes a snapshot first because the bitmap is overwritten in place. Reading pixels
            // while writing them would copy the same pixel down the whole column.
            var bits = bitmap.ImageToBitArray();

            bitmap.FillBitmap(Color.White);
            for (int col = 0; col < bitmap.Width; col++)
            {
                for (int row = 0; row < bitmap.Height - 1; row++)
                {
                    if (shiftUp)
                    {
                        if (bits[row + 1, col])
                        {
                            bitmap.SetPixel(col, row, Color.Black);
                        }
                        else
                        {
                            bitmap.SetPixel(col, row, Color.White);
                        }
                    }
                    else
                    {
                        if (bits[row, col])
                        {
                            bitmap.SetPixel(col, row + 1, Color.Black);
                        }
                        else
                        {
                            bitmap.SetPixel(col, row + 1, Color.White);
                        }
                    }

                }
            }
        }
        #endregion
    }
}
