/*
 * Shows a small bitmap as a grid of 16 by 16 pixel dots, where black pixels are on and all others
 * off. The user can toggle dots with the mouse and shift, insert or delete columns. srcImage holds
 * the data, while rowCount and colCount track its size and set ClientSize through UpdateSize. Most
 * edits read the image into a bool[row, col] array, rebuild the bitmap, then call Invalidate and
 * raise BitChanged. Painting goes through an off-screen bitmap made in OnResize, and any method
 * that reads srcImage needs Image to be set first.
 */
namespace RoadAlertManager
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	internal class BMapEditor : System.Windows.Forms.Control
	{
		/// <summary>
		/// Size in screen pixels of one dot cell; the control is sized to colCount by rowCount
		/// cells.
		/// </summary>
		private const int GRAPHIC_WIDTH = 16;
		private const int GRAPHIC_HEIGHT = 16;


		/// <summary>
		/// Defaults of 11 rows by 5 columns until Image or the count properties change them.
		/// </summary>
		private int rowCount = 11;
		private int colCount = 5;
		/// <summary>
		/// Recreated in OnResize at the client size, and OnPaint draws into it.
		/// </summary>
		private System.Drawing.Bitmap  offScreen;

		private System.Drawing.Rectangle destRect;
		private System.Drawing.Bitmap srcImage;
		/// <summary>
		/// When false, OnMouseDown leaves the dots unchanged.
		/// </summary>
		private bool editMode = true;



		/// <summary>
		/// Raised by Clear, Shift, the column edits and mouse toggles; setting Image or the count
		/// properties does not raise it.
		/// </summary>
		public event System.EventHandler BitChanged;



		protected System.Drawing.Bitmap OffScreen 
		{
			get {return offScreen;}
		}

		protected void UpdateSize()
		{
			// Setting ClientSize raises a resize when the size changes, and OnResize then makes a
			// matching off-screen bitmap.
			ClientSize = new Size(colCount * GRAPHIC_WIDTH, rowCount * GRAPHIC_HEIGHT);
			destRect = new Rectangle(new Point(0,0), ClientSize);
			Invalidate();
		}

        private bool[,] ImageToBitArray()
        {
            // Indexed [row, col]; only the first colCount by rowCount pixels are read, and any
            // non-black pixel stays false.
            bool[,] bitArray = new bool[srcImage.Height, srcImage.Width];
            for (int col = 0; col < colCount; col++ )
            {
                for (int row = 0; row < rowCount; row++)
                {
                    Color c = srcImage.GetPixel(col, row);
                    // Compared by ARGB because a color from GetPixel never equals the named
                    // Color.Black under Color equality.
                    if (c.ToArgb() == Color.Black.ToArgb())
                    {
                        bitArray[row, col] = true;
                    }
                }
            }
            return bitArray;
        }

        /// <summary>
        /// Writes the array back over the grid area, with off dots set to BackColor.
        /// </summary>
        private void BitArrayToImage(bool[,] bitArray)
        {
            for (int col = 0; col < colCount; col++)
            {
                for (int row = 0; row < rowCount; row++)
                {
                    if (bitArray[row, col])
                    {
                        srcImage.SetPixel(col, row, Color.Black);
                    }
                    else
                    {
                        srcImage.SetPixel(col, row, this.BackColor);
                    }
                }
            }
        }

		public int RowCount  
		{
			get {return rowCount;}
			set 
			{
				// Counts below 1 become 1, so the grid always has at least one row.
				if (value < 1)
				{
					rowCount = 1;
				}
				else
				{
                    rowCount = value;
                }
				if (srcImage != null)
				{
					// Keeps the image size in step with the new count, so going from 11 to 8 rows
					// keeps rows 0 to 7.
					ResizeImage();
				}
                UpdateSize();
                Invalidate();
			}
		}


		/// <summary>
		/// Remakes the bitmap at the grid's size, keeping the dots that still fit, so that the grid
		/// and the bitmap stay in step.
		/// </summary>
		private void ResizeImage()
		{
			Bitmap oldImage = srcImage;
			// Built from the counts, so callers set them before calling.
			srcImage = new Bitmap(colCount, rowCount);
			// A new Bitmap starts transparent rather than BackColor, so it is filled first and the
			// overlap is copied over it.
			ClearImage();
			for (int row = 0; row < Math.Min(rowCount, oldImage.Height); row++)
			{
				for (int col = 0; col < Math.Min(colCount, oldImage.Width); col++)
				{
					srcImage.SetPixel(col, row, oldImage.GetPixel(col, row));
				}
			}
		}

		public bool EditMode
		{
            get { return editMode; }
			set {editMode = value; Invalidate();}
		}

        private void ClearImage()
        {
            for (int row = 0; row < srcImage.Height; row++)
            {
                for (int col = 0; col < srcImage.Width; col++)
                {
                    srcImage.SetPixel(col, row, this.BackColor);
                }
            }
        }
		/// <summary>
		/// Unlike ClearImage, this also repaints and raises BitChanged.
		/// </summary>
		public void Clear()
		{
            ClearImage();
            Invalidate();
            OnBitChanged(new EventArgs());
		}

		public System.Drawing.Bitmap Image
		{
			get {return srcImage;}
			set {
                    // The bitmap is used as given and the grid takes its width and height. A null
                    // value fails at the Height read, and BitChanged is not raised.
                    srcImage = value;
                    rowCount = srcImage.Height;
                    colCount = srcImage.Width;
                    UpdateSize();
                }
		}

		/// <summary>
		/// Performs a deep copy (actual data copy) of a source array.
		/// </summary>
		public void DeepCopy(bool[,] src, bool[,] dest)
		{
			// Copies only the grid area, so both arrays need at least rowCount rows and colCount
			// columns.
			for (int x = 0; x < colCount; x++)
			{
				for(int y = 0; y < rowCount; y++)
				{
					dest[y, x] = src[y,x]; 
				}
			}
		}

		public void DeleteColumn(Direction dir)
		{
			// A single remaining column is never deleted.
			if (colCount > 1)
			{
                int colOffset = 0;
                if (dir == Direction.Left)
                {
                    // Deleting to the left drops column 0, because reads start one column further
                    // in. Deleting to the right drops the last column.
                    colOffset = 1;
                }
                // Read before the image is replaced, so the old columns are still there.
                bool[,] bitArray = ImageToBitArray();
                colCount--;
                // With 5 columns and Left, new columns 0 to 3 take old columns 1 to 4.
                srcImage = new Bitmap(srcImage.Width - 1, srcImage.Height);
                for (int row = 0; row < rowCount; row++)
                {
                    for (int col = 0; col < colCount; col++)
                    {
                        if (bitArray[row, col + colOffset])
                        {
                            srcImage.SetPixel(col, row, Color.Black);
                        }
                        else
                        {
                            srcImage.SetPixel(col, row, this.BackColor);
                        }
                    }
                }
			    UpdateSize();
			    OnBitChanged(new EventArgs());
			
			}
		}

		public void InsertColumn(Direction dir)
		{

            bool[,] bitArray = ImageToBitArray();

			colCount++;

            srcImage = new Bitmap(srcImage.Width + 1, srcImage.Height);
            // Cleared because the loop below writes only the on dots.
            ClearImage();
            // Right leaves the new blank column at the end. Otherwise each old column moves one to
            // the right, so old columns 0 to 4 become 1 to 5 and column 0 is blank.
            int colOffset = (dir == Direction.Right) ? 0 : 1;


            for (int row = 0; row < rowCount; row++)
		    {
                for (int col = 0; col < colCount - 1; col++)
                {
                    if (bitArray[row, col])
                    {
                        srcImage.SetPixel(col + colOffset, row, Color.Black);
                    }
                }
            }
			UpdateSize();
			OnBitChanged(new EventArgs());
		}

		/// <summary>
		/// Clears only the grid area of the array.
		/// </summary>
		private void ClearBitArray(bool[,] bitArray)
		{
			for (int row = 0; row < rowCount; row++)
			{
				for (int col = 0; col < colCount; col++)
				{
					bitArray[row, col] = false;
				}
			}
		}
		public void Shift(Direction dir)
		{
            bool[,] bitArray = ImageToBitArray();
            // The image is cleared first, so the row or column left behind by the shift stays off.
            ClearImage();
			
			if ((dir == Direction.Up) || (dir == Direction.Down ))
			{
				for (int col = 0; col < colCount; col++)
				{
					for(int row = 0; row < rowCount - 1; row++)
					{
						// Down copies row r to r + 1 and Up copies r + 1 to r; dots pushed past
						// the edge are lost, not wrapped.
						if (dir == Direction.Down)
						{
							if (bitArray[row, col])
							{
                                srcImage.SetPixel(col, row + 1, Color.Black);
                            }
                            else
                            {
                                srcImage.SetPixel(col, row + 1, this.BackColor);
                            }
                        }
                        else
                        {
                            if (bitArray[row + 1, col])
                            {
                                srcImage.SetPixel(col, row, Color.Black);
                            }
                            else
                            {
                                srcImage.SetPixel(col, row, this.BackColor);
                            }
                        }
					}
				}
			}
			else
			{
				for (int row = 0; row < rowCount; row++)
				{
					for (int col = 0; col < colCount - 1; col++)
					{
						// Left reads from col + 1, which moves the dots one column to the left on
						// screen, and Right moves them one column to the right.
						if (dir == Direction.Left)
						{
							if (bitArray[row, col + 1])
							{
                                srcImage.SetPixel(col, row, Color.Black);
                            }
                            else
                            {
                                srcImage.SetPixel(col, row, this.BackColor);
                            }
                        }
                        else
                        {
                            if (bitArray[row, col])
                            {
                                srcImage.SetPixel(col + 1, row, Color.Black);
                            }
                            else
                            {
                                srcImage.SetPixel(col + 1, row, this.BackColor);
                            }
                        }
					}
				}
			}
            Invalidate();
			OnBitChanged(new EventArgs());
		}




		public int ColumnCount  
		{
			get {return colCount;}
			set 
			{
				// Counts below 1 become 1, as for RowCount.
				if (value < 1)
				{
					value = 1;
				}
				colCount = value;
				if (srcImage != null)
				{
					ResizeImage();
				}
                UpdateSize();
			}
		}


		protected void ToggleBit(int x, int y)
		{
			// Pixel position maps to a cell by integer division, so x 37 gives column 2. Positions
			// past the last cell are held to the last row or column.
			int row = y / GRAPHIC_HEIGHT;
			if (row >= rowCount) 
			{
				row = rowCount - 1;
			}
			int col = x / GRAPHIC_WIDTH;
			if (col >= colCount )
			{
				col = colCount - 1;
			}
            Color c = srcImage.GetPixel(col, row);
            if (c.ToArgb() == Color.Black.ToArgb())
            {
                srcImage.SetPixel(col, row, this.BackColor);
            }
            else
            {
                srcImage.SetPixel(col, row, Color.Black);
            }
			Invalidate();
			OnBitChanged(new EventArgs());
		}

		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			// Only the left button toggles, and only in edit mode; the base call still raises
			// MouseDown.
			if ((e.Button == MouseButtons.Left) && (editMode))
			{
				ToggleBit(e.X, e.Y);
			}
			base.OnMouseDown(e);
		}


		protected override void OnResize(EventArgs e)
		{
			Size sz = this.ClientSize;
			// Any outside size change is set back to the grid size, so each cell stays 16 by 16.
			if ((sz.Height != rowCount*GRAPHIC_HEIGHT) ||
				(sz.Width != colCount * GRAPHIC_WIDTH))
			{
				ClientSize = new Size(colCount * GRAPHIC_WIDTH, rowCount * GRAPHIC_HEIGHT);
			}

			if (offScreen != null )
			{
				// The old off-screen bitmap is disposed before a new one of the current client
				// size replaces it.
				offScreen.Dispose();
			}
			offScreen = new Bitmap(ClientSize.Width, ClientSize.Height);
		}
		
		protected override void OnPaint(PaintEventArgs e)
		{
			// Drawing everything into the off-screen bitmap and copying it once keeps half-drawn
			// frames off the screen.
			Graphics g = Graphics.FromImage(OffScreen);
			g.FillRectangle(Brushes.White, destRect);

            Pen pen = new Pen(Color.Gray);
            pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
			for (int row = 0; row < rowCount; row++)
			{
				for(int col = 0; col < colCount; col++)
				{
                    Color c = srcImage.GetPixel(col, row);
                    if (c.ToArgb() == Color.Black.ToArgb())
                    {
                        // On dots are filled dark red with a 1-pixel inset, and off dots get a
                        // dotted gray outline with a 2-pixel inset.
                        g.DrawEllipse(Pens.DarkRed, new Rectangle(col * GRAPHIC_WIDTH + 1, row * GRAPHIC_HEIGHT + 1, GRAPHIC_WIDTH - 2, GRAPHIC_HEIGHT - 2));
                        g.FillEllipse(Brushes.DarkRed, new Rectangle(col * GRAPHIC_WIDTH + 1, row * GRAPHIC_HEIGHT + 1, GRAPHIC_WIDTH - 2, GRAPHIC_HEIGHT - 2));
                    }
                    else
                    {
                        g.DrawEllipse(pen, new Rectangle(col * GRAPHIC_WIDTH + 2, row * GRAPHIC_HEIGHT + 2, GRAPHIC_WIDTH - 4, GRAPHIC_HEIGHT - 4));
                    }
				}
			}
            pen.Dispose();
			g.DrawRectangle(Pens.Black, new Rectangle(0, 0, ClientSize.Width - 1, ClientSize.Height - 1));

			e.Graphics.DrawImage(OffScreen, destRect, destRect, GraphicsUnit.Pixel);
            g.Dispose();
        }
		/// <summary>
		/// Skips the base fill with BackColor, since OnPaint covers the whole client area from the
		/// off-screen bitmap; only the frame is drawn here.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			e.Graphics.DrawRectangle(Pens.Black, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
		}

		protected virtual void OnBitChanged(EventArgs e)
		{
			// The null check covers the case with no subscribers.
			if (BitChanged != null)
			{
				BitChanged(this, e);
			}
		}
	}
}
