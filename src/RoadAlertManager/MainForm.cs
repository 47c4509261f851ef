/*
 * Builds a window of three columns: one makes glyphs from a chosen font and a string of
 * characters, one edits the selected glyph's dots in a BMapEditor, and one composes messages,
 * previews them and exports the sign. The shared fontInfo and signInfo carry data between the
 * columns. Generate fills fontInfo.characters, which the character list and the editor read. Each
 * edit writes the editor's image back into the selected character and redraws the preview. Add
 * message appends to signInfo.signMesgs, and Export copies the name and font text into signInfo
 * before writing to the chosen folder.
 */
namespace RoadAlertManager
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.IO;
	using System.Windows.Forms;
	using NorleRio;

	/// <summary>
	/// The main window: makes the sign font, edits its glyphs in a BMapEditor, composes the sign's
	/// messages with a preview, and exports the sign.
	/// </summary>
	internal class MainForm : System.Windows.Forms.Form
	{
		// Each dot of the preview is drawn this many pixels wide and high.
		private const int PREVIEW_SCALE = 4;

		/// <summary>
		/// Holds the glyphs: the font dialog clears its characters, Generate fills them, and
		/// editing and the preview look them up by character.
		/// </summary>
		private FontInfo fontInfo = new FontInfo();
		/// <summary>
		/// Its signMesgs list stays in the same order as listMessages, so UpdatePreview can index
		/// one by the other's SelectedIndex.
		/// </summary>
		private SignInfo signInfo = new SignInfo();

		/// <summary>
		/// The tests set and read these internal fields directly.
		/// </summary>
		internal TextBox textCharacters = new TextBox();
		internal ListBox listCharacters = new ListBox();
		internal BMapEditor editor = new BMapEditor();
		private TextBox textName = new TextBox();
		private NumericUpDown numericLength = new NumericUpDown();
		private ComboBox comboType = new ComboBox();
		private CheckBox checkRightToLeft = new CheckBox();
		/// <summary>
		/// A scrolling message uses only the first box in the preview, and a rolling one uses all
		/// three.
		/// </summary>
		internal TextBox[] textLines = { new TextBox(), new TextBox(), new TextBox() };
		private ListBox listMessages = new ListBox();
		internal PictureBox preview = new PictureBox();
		internal TextBox textFolder = new TextBox();

		public MainForm()
		{
			Text = "RoadAlertManager";
			// Starts from the form's own font, so Generate works before any font is chosen.
			fontInfo.font = Font;

			// The default set is the capital letters, the digits and a space.
			textCharacters.Text = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789 ";
			listCharacters.Height = 200;
			listCharacters.SelectedIndexChanged += new EventHandler(listCharacters_SelectedIndexChanged);
			FlowLayoutPanel fontPanel = Column(MakeButton("Font...", new EventHandler(buttonFont_Click)), textCharacters,
				MakeButton("Generate", new EventHandler(buttonGenerate_Click)), listCharacters);

			// The editor paints its image, so it starts with a blank one until a character is selected.
			editor.Image = new Bitmap(5, 11);
			// Every change of a dot in the editor is copied back into the selected character; see
			// editor_BitChanged.
			editor.BitChanged += new EventHandler(editor_BitChanged);
			CheckBox checkEdit = new CheckBox();
			checkEdit.Text = "Edit";
			// The check box starts from the editor's own mode and from then on drives it.
			checkEdit.Checked = editor.EditMode;
			checkEdit.CheckedChanged += delegate { editor.EditMode = checkEdit.Checked; };
			FlowLayoutPanel glyphPanel = Column(editor, checkEdit,
				MakeButton("Up", delegate { editor.Shift(Direction.Up); }),
				MakeButton("Down", delegate { editor.Shift(Direction.Down); }),
				MakeButton("Left", delegate { editor.Shift(Direction.Left); }),
				MakeButton("Right", delegate { editor.Shift(Direction.Right); }),
				MakeButton("Insert left", delegate { editor.InsertColumn(Direction.Left); }),
				MakeButton("Insert right", delegate { editor.InsertColumn(Direction.Right); }),
				MakeButton("Delete left", delegate { editor.DeleteColumn(Direction.Left); }),
				MakeButton("Delete right", delegate { editor.DeleteColumn(Direction.Right); }),
				MakeButton("Clear", delegate { editor.Clear(); }));

			textName.Text = "Sign1";
			numericLength.Maximum = 1000;
			// Changing the length redraws the preview, because a scrolling line begins with that
			// many blank columns.
			numericLength.Value = signInfo.SignLength;
			numericLength.ValueChanged += delegate { signInfo.SignLength = (int)numericLength.Value; UpdatePreview(); };
			comboType.DropDownStyle = ComboBoxStyle.DropDownList;
			// The items are the enum values themselves, so buttonAddMessage_Click can cast
			// SelectedItem back to SignType; index 0 makes Scrolling the default.
			comboType.Items.AddRange(new object[] { SignType.Scrolling, SignType.Rolling });
			comboType.SelectedIndex = 0;
			checkRightToLeft.Text = "Right to left";
			listMessages.SelectedIndexChanged += delegate { UpdatePreview(); };
			// AutoSize lets the picture box grow to fit each new preview image.
			preview.SizeMode = PictureBoxSizeMode.AutoSize;
			// Export writes into this folder, which is the working directory at start.
			textFolder.Text = Directory.GetCurrentDirectory();
			FlowLayoutPanel signPanel = Column(MakeLabel("Sign name"), textName, MakeLabel("Length (columns)"), numericLength,
				comboType, checkRightToLeft, textLines[0], textLines[1], textLines[2],
				MakeButton("Add message", new EventHandler(buttonAddMessage_Click)), listMessages, preview,
				MakeLabel("Folder"), textFolder, MakeButton("Export", new EventHandler(buttonExport_Click)));

			FlowLayoutPanel mainPanel = new FlowLayoutPanel();
			mainPanel.Dock = DockStyle.Fill;
			mainPanel.AutoScroll = true;
			mainPanel.Controls.AddRange(new Control[] { fontPanel, glyphPanel, signPanel });
			Controls.Add(mainPanel);
			ClientSize = new Size(900, 700);
		}

		/// <summary>
		/// Stacks the given controls top to bottom, in the order given, in one auto-sized column
		/// that doesn't wrap.
		/// </summary>
		private static FlowLayoutPanel Column(params Control[] controls)
		{
			FlowLayoutPanel panel = new FlowLayoutPanel();
			panel.FlowDirection = FlowDirection.TopDown;
			panel.WrapContents = false;
			panel.AutoSize = true;
			panel.Controls.AddRange(controls);
			return panel;
		}

		private static Button MakeButton(string text, EventHandler click)
		{
			Button button = new Button();
			button.Text = text;
			button.AutoSize = true;
			button.Click += click;
			return button;
		}

		private static Label MakeLabel(string text)
		{
			Label label = new Label();
			label.Text = text;
			label.AutoSize = true;
			return label;
		}

		/// <summary>
		/// Opens the font picker at the current font; on Cancel nothing changes.
		/// </summary>
		private void buttonFont_Click(object sender, EventArgs e)
		{
			FontDialog dialog = new FontDialog();
			dialog.Font = fontInfo.font;
			if (dialog.ShowDialog(this) == DialogResult.OK)
			{
				// Glyphs already made belong to the old font, so the next Generate makes them all anew.
				fontInfo.font = dialog.Font;
				fontInfo.characters.Clear();
				// Emptying the list as well means it no longer offers the glyphs that were just
				// cleared.
				listCharacters.Items.Clear();
			}
			// The dialog is disposed whether or not a font was chosen.
			dialog.Dispose();
		}

		private void buttonGenerate_Click(object sender, EventArgs e)
		{
			// With false, characters already made keep their edited glyphs and only new ones are
			// added, as the font tests check.
			if (!fontInfo.GenerateFromString(textCharacters.Text, false))
			{
				MessageBox.Show(this, "The glyphs could not be made in this font.", Text);
			}
			// The list is rebuilt even after a failure, and characters without a bitmap are
			// skipped, so every listed item has a glyph for the editor.
			listCharacters.Items.Clear();
			foreach (CharacterGenerationInfo cgi in fontInfo.characters)
			{
				if (cgi.bitmapToGenerate != null)
				{
					listCharacters.Items.Add(cgi.character);
				}
			}
			UpdatePreview();
		}

		private void listCharacters_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (listCharacters.SelectedItem != null)
			{
				// Each item is the char itself, so it casts straight back for the lookup.
				editor.Image = fontInfo.FindByCharacter((char)listCharacters.SelectedItem).bitmapToGenerate;
			}
		}

		private void editor_BitChanged(object sender, EventArgs e)
		{
			// With nothing selected there is no character to write into, as at start when the
			// editor holds the blank 5 by 11 bitmap.
			if (listCharacters.SelectedItem == null)
			{
				return;
			}
			// InsertColumn and DeleteColumn make a new bitmap, so the character takes the editor's image.
			CharacterGenerationInfo cgi = fontInfo.FindByCharacter((char)listCharacters.SelectedItem);
			cgi.bitmapToGenerate = editor.Image;
			// Width and height follow the image: a 5-column glyph is 6 columns wide after Insert
			// left.
			cgi.width = editor.Image.Width;
			cgi.height = editor.Image.Height;
			UpdatePreview();
		}

		private void buttonAddMessage_Click(object sender, EventArgs e)
		{
			// The message takes the current text of each box, so later typing doesn't change
			// messages already added.
			SignMesg signMesg = new SignMesg();
			signMesg.signType = (SignType)comboType.SelectedItem;
			signMesg.RightToLeft = checkRightToLeft.Checked;
			for (int line = 0; line < 3; line++)
			{
				signMesg.Lines[line] = textLines[line].Text;
			}
			signInfo.signMesgs.Add(signMesg);
			// The list shows the type and all three lines joined by " | ", for example "Rolling:
			// HE | LO | OLD".
			listMessages.Items.Add(string.Format("{0}: {1}", signMesg.signType, string.Join(" | ", signMesg.Lines)));
			// Selecting the new entry raises SelectedIndexChanged, which redraws the preview.
			listMessages.SelectedIndex = listMessages.Items.Count - 1;
		}

		/// <summary>
		/// Shows the lines of the selected message that Export writes, one under the other, with
		/// each dot enlarged.
		/// </summary>
		private void UpdatePreview()
		{
			// Until a message is selected there is nothing to draw.
			if (listMessages.SelectedIndex < 0)
			{
				return;
			}
			SignMesg signMesg = signInfo.signMesgs[listMessages.SelectedIndex];
			int numberOfLines = signMesg.signType == SignType.Scrolling ? 1 : 3;
			Bitmap[] lines = new Bitmap[numberOfLines];
			// Starts at 1 so the Bitmap below is never zero wide, even when every line is empty.
			int width = 1;
			for (int line = 0; line < numberOfLines; line++)
			{
				// true asks for the sign layout, which for a scrolling line starts with SignLength
				// blank columns.
				lines[line] = signInfo.GenerateSignBitmap(signMesg, fontInfo, line, true);
				width = Math.Max(width, lines[line].Width);
			}
			// Each line is 11 rows tall; at scale 4, a three-line message 40 columns wide gives a
			// preview of 160 by 132 pixels.
			Bitmap image = new Bitmap(width * PREVIEW_SCALE, numberOfLines * 11 * PREVIEW_SCALE);
			Graphics g = Graphics.FromImage(image);
			// Nearest-neighbour scaling with a half-pixel offset draws each dot as a sharp 4 by 4
			// square, not a blurred or shifted one.
			g.InterpolationMode = InterpolationMode.NearestNeighbor;
			g.PixelOffsetMode = PixelOffsetMode.Half;
			for (int line = 0; line < numberOfLines; line++)
			{
				g.DrawImage(lines[line], 0, line * 11 * PREVIEW_SCALE, lines[line].Width * PREVIEW_SCALE, 11 * PREVIEW_SCALE);
				lines[line].Dispose();
			}
			g.Dispose();
			preview.Image = image;
		}

		private void buttonExport_Click(object sender, EventArgs e)
		{
			signInfo.Name = textName.Text;
			// The font's text form is stored as the sign's font name.
			signInfo.FontName = fontInfo.ToString();
			string ret = signInfo.Export(textFolder.Text, fontInfo);
			// Export returns an empty string on success and an error text otherwise, and that text
			// is shown in place of the path.
			MessageBox.Show(this, ret != string.Empty ? ret : string.Format("Wrote {0}\\{1}.txt", textFolder.Text, signInfo.Name), Text);
		}
	}
}
