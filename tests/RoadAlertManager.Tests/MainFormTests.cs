/*
 * Drives MainForm end to end through its buttons: it generates glyphs, adds a message, exports,
 * then lights one dot in H through the editor and exports again. FindButton searches the control
 * tree depth first by caption. Export clicks the button while a timer closes other open forms,
 * then reads the first D1 row of Sign1.txt. The assertions require that the one edited dot changes
 * exactly one bit in one number of that row.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace RoadAlertManager.Tests
{
    public class MainFormTests
    {
        static Button FindButton(Control parent, string text)
        {
            foreach (Control c in parent.Controls)
            {
                // Controls that aren't the wanted button are searched in turn, which finds buttons
                // nested inside the column panels.
                Button found = c is Button && c.Text == text ? (Button)c : FindButton(c, text);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Clicks Export and closes the message box it shows; returns the first exported D1 row.
        /// </summary>
        static string Export(MainForm form, string folder)
        {
            Timer timer = new Timer();
            timer.Interval = 200;
            // Every 200 ms while the click runs, the tick closes each open form other than the one
            // under test.
            timer.Tick += delegate
            {
                foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f != form).ToArray())
                {
                    open.Close();
                }
            };
            timer.Start();
            FindButton(form, "Export").PerformClick();
            timer.Dispose();
            // Sign1 is the name box's default.
            return File.ReadAllLines(Path.Combine(folder, "Sign1.txt")).First(l => l.StartsWith("D1,"));
        }

        [Fact]
        public void MainFormGeneratesEditsComposesAndExportsASign()
        {
            // A fresh folder under the temp path keeps runs apart, and it is deleted at the end.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            MainForm form = new MainForm();
            // PerformClick does nothing on a control that can't be selected, so the form must be
            // visible.
            form.Show();
            form.textCharacters.Text = "HEL";
            FindButton(form, "Generate").PerformClick();
            // The list holds the chars themselves, in the order they were typed.
            Assert.Equal(new object[] { 'H', 'E', 'L' }, form.listCharacters.Items.Cast<object>());
            form.textLines[0].Text = "HELL";
            FindButton(form, "Add message").PerformClick();
            Assert.NotNull(form.preview.Image);
            form.textFolder.Text = folder;
            string before = Export(form, folder);

            // Selecting H loads its glyph into the editor; the click then lights row 0 of column 2
            // and writes it back.
            form.listCharacters.SelectedItem = 'H';
            EditorTests.ClickDot(form.editor, 2, 0);
            string after = Export(form, folder);
            form.Close();
            Directory.Delete(folder, true);

            // Substring(3) drops "D1," so the rest parses as numbers.
            int[] b = before.Substring(3).Split(',').Select(int.Parse).ToArray();
            int[] a = after.Substring(3).Split(',').Select(int.Parse).ToArray();
            Assert.Equal(b.Length, a.Length);
            // Only the value at index 2 differs, and only by a single bit: the XOR of the two has
            // exactly one 1.
            Assert.Equal(new[] { 2 }, Enumerable.Range(0, a.Length).Where(i => a[i] != b[i]));
            Assert.Equal(1, Convert.ToString(a[2] ^ b[2], 2).Count(bit => bit == '1'));
        }
    }
}
