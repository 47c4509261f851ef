/*
 * Tests BMapEditor by driving it as a user would. ClickDot sends a left mouse-down through the
 * protected Control.OnMouseDown, and Dots lists the black pixels of the editor's image along with
 * its width. One test shows that clicks toggle a dot only in edit mode and raise BitChanged once
 * per toggle. The other traces one lit dot through shifts, column inserts and deletes, a taller
 * row count and Clear.
 */
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace RoadAlertManager.Tests
{
    public class EditorTests
    {
        /// <summary>
        /// A left mouse click on the editor's cell of the dot at column col, row row.
        /// </summary>
        internal static void ClickDot(BMapEditor editor, int col, int row)
        {
            // Aims at the centre of a 16-pixel cell, so column 2, row 0 is clicked at (40, 8).
            // Reflection is needed because OnMouseDown is protected.
            typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(editor, new object[] { new MouseEventArgs(MouseButtons.Left, 1, col * 16 + 8, row * 16 + 8, 0) });
        }

        /// <summary>
        /// The lit dots as "col,row", and the width.
        /// </summary>
        static string Dots(BMapEditor editor)
        {
            Bitmap b = editor.Image;
            // Columns form the outer loop, so dots come out column by column, and only pure black
            // counts as lit.
            var dots = from x in Enumerable.Range(0, b.Width)
                       from y in Enumerable.Range(0, b.Height)
                       where b.GetPixel(x, y).ToArgb() == Color.Black.ToArgb()
                       select x + "," + y;
            return string.Join(" ", dots) + " of " + b.Width;
        }

        [Fact]
        public void ClicksToggleDotsOnlyInEditMode()
        {
            BMapEditor editor = new BMapEditor();
            editor.Image = new Bitmap(3, 11);
            int changes = 0;
            editor.BitChanged += delegate { changes++; };

            // Out of edit mode the click leaves the image blank and, as the final count shows,
            // raises no event.
            editor.EditMode = false;
            ClickDot(editor, 1, 5);
            Assert.Equal(" of 3", Dots(editor));
            editor.EditMode = true;
            ClickDot(editor, 1, 5);
            Assert.Equal("1,5 of 3", Dots(editor));
            ClickDot(editor, 1, 5);
            Assert.Equal(" of 3", Dots(editor));
            Assert.Equal(2, changes);
        }

        [Fact]
        public void ShiftInsertDeleteAndClearMoveTheDots()
        {
            BMapEditor editor = new BMapEditor();
            editor.Image = new Bitmap(3, 11);
            // The dot lights, so a new editor is already in edit mode.
            ClickDot(editor, 1, 5);

            editor.Shift(Direction.Up);
            Assert.Equal("1,4 of 3", Dots(editor));
            editor.Shift(Direction.Down);
            Assert.Equal("1,5 of 3", Dots(editor));
            editor.Shift(Direction.Left);
            Assert.Equal("0,5 of 3", Dots(editor));
            editor.Shift(Direction.Right);
            Assert.Equal("1,5 of 3", Dots(editor));

            // Inserting on the left pushes the dot one column right, inserting on the right leaves
            // it in place, and the deletes undo both.
            editor.InsertColumn(Direction.Left);
            Assert.Equal("2,5 of 4", Dots(editor));
            editor.InsertColumn(Direction.Right);
            Assert.Equal("2,5 of 5", Dots(editor));
            editor.DeleteColumn(Direction.Left);
            Assert.Equal("1,5 of 4", Dots(editor));
            editor.DeleteColumn(Direction.Right);
            Assert.Equal("1,5 of 3", Dots(editor));

            // A taller grid takes a taller bitmap, so painting never reads past its last row.
            editor.RowCount = 13;
            Assert.Equal(13, editor.Image.Height);
            Assert.Equal("1,5 of 3", Dots(editor));

            editor.Clear();
            Assert.Equal(" of 3", Dots(editor));
        }
    }
}
