using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

namespace ImageToZeppOS.Tests
{
    /// <summary>
    /// Makes the test PNGs and compares pictures.
    /// </summary>
    static class Images
    {
        /// <summary>
        /// Opaque red, opaque blue, half-transparent green and transparent, in stripes 5 pixels wide.
        /// </summary>
        public static readonly Color[] Palette =
        {
            Color.FromArgb(255, 255, 0, 0), Color.FromArgb(255, 0, 128, 255), Color.FromArgb(128, 10, 200, 30), Color.FromArgb(0, 0, 0, 0)
        };

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "itz-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Writes a PNG of the palette's stripes, or of a distinct colour for each pixel.
        /// </summary>
        public static string WritePng(string path, int width = 20, int height = 10, bool manyColors = false)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb))
            {
                for (int x = 0; x < width; x++)
                    for (int y = 0; y < height; y++)
                        bitmap.SetPixel(x, y, manyColors ? Color.FromArgb(255, x * 12, y * 12, 100) : Palette[(x / 5 + y) % Palette.Length]);
                bitmap.Save(path, ImageFormat.Png);
            }
            return path;
        }

        /// <summary>
        /// Asserts that the PNG at path is the stripes picture of the given size: colours within one
        /// level (8-bit quantisation of the half-transparent one), any colour where alpha is 0.
        /// </summary>
        public static void AssertStripes(string path, int width = 20, int height = 10)
        {
            using (Bitmap bitmap = new Bitmap(path))
            {
                Assert.Equal(new Size(width, height), bitmap.Size);
                for (int x = 0; x < width; x++)
                {
                    for (int y = 0; y < height; y++)
                    {
                        Color expected = Palette[(x / 5 + y) % Palette.Length];
                        Color actual = bitmap.GetPixel(x, y);
                        Assert.True(expected.A == 0 ? actual.A == 0 : Near(expected.A, actual.A) && Near(expected.R, actual.R) && Near(expected.G, actual.G) && Near(expected.B, actual.B),
                            $"{path} ({x},{y}): {expected} != {actual}");
                    }
                }
            }
        }

        private static bool Near(int a, int b) => Math.Abs(a - b) <= 1;
    }
}
