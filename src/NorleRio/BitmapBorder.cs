/*
 * Edges of a box; top and left start at Int32.MaxValue so the first Math.Min replaces them.
 */
using System;

namespace NorleRio
{
    public class BitmapBorder
    {
        public int topY = Int32.MaxValue;
        public int bottomY;
        public int leftX = Int32.MaxValue;
        public int rightX;
    }
}
