using System;
using System.Drawing;

namespace NorleRio
{
    /// <summary>
    /// NewlyGenerated starts out true, so a character is rendered the first time GenerateFromString
    /// sees it, and is cleared once its glyph is cut, so an edited glyph is kept.
    /// </summary>
    [Serializable]
	public class CharacterGenerationInfo
	{
        public bool NewlyGenerated = true;
        public char character;
        public Bitmap bitmapOriginal;
        public Bitmap bitmapToGenerate;
        public int width;
        public int height;
		public CharacterGenerationInfo(char c)
		{
			this.character = c;
		}
	}
}
