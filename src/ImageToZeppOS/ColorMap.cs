using System;
using System.Collections.Generic;
using System.Drawing;

namespace ImageToZeppOS
{
    /// <summary>
    /// The TGA colour map: count entries of entrySize bits each, stored from offset on.
    /// </summary>
    public class ColorMap
    {
        public byte[] _colorMap;
        private List<Color> _colors = new List<Color>();

        public ColorMap(byte[] buffer, int count, byte entrySize, int offset)
        {
            _colorMap = new byte[count * ((entrySize + 7) / 8)];
            Array.Copy(buffer, offset, _colorMap, 0, _colorMap.Length);
        }

        /// <summary>
        /// Takes the palette with its alpha, which the 24-bit map that ImageMagick writes drops.
        /// </summary>
        public void RestoreColor(List<Color> colors)
        {
            _colors = colors;
        }

        /// <summary>
        /// Rebuilds the map from the restored palette as count entries of entrySize bits, stored
        /// B,G,R,A; entries past the palette stay transparent black. With colorsFix set, fix_color 1
        /// stores R and B swapped, which TgaToPng's mode 1 swaps back.
        /// </summary>
        public void ColorsFix(bool colorsFix, int count, byte entrySize, int fix_color)
        {
            int size = entrySize / 8;
            bool swap = colorsFix && fix_color == 1;
            byte[] colorMap = new byte[count * size];
            for (int i = 0; i < count && i < _colors.Count; i++)
            {
                Color color = _colors[i];
                byte[] entry = { swap ? color.R : color.B, color.G, swap ? color.B : color.R, color.A };
                Array.Copy(entry, 0, colorMap, i * size, Math.Min(size, entry.Length));
            }
            _colorMap = colorMap;
        }
    }
}
