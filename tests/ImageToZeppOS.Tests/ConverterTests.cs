/*
 * Drives Converter's file and directory conversions on PNGs drawn by Images, each test in its own
 * temporary folder that Dispose deletes, since xUnit builds a new instance for each test. Tests
 * read fixed TGA offsets to check the header and the SOMH image ID, then convert back and compare
 * the picture, or check the console message and that nothing was written.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

namespace ImageToZeppOS.Tests
{
    public class ConverterTests : IDisposable
    {
        private readonly string folder = Images.NewFolder();

        public void Dispose() => Directory.Delete(folder, true);

        /// <summary>
        /// Fix 1 pads the stored width of the 20-pixel picture to 32, while fixes 2 and 3 keep 20;
        /// every fix must still give back the same stripes.
        /// </summary>
        [Theory]
        [InlineData(1, 32)]
        [InlineData(2, 20)]
        [InlineData(3, 20)]
        public void PaletteRoundTripKeepsSizeAndColours(int fix, int storedWidth)
        {
            string png = Images.WritePng(Path.Combine(folder, "a.png"));
            string tga = Path.Combine(folder, "a.tga");
            string back = Path.Combine(folder, "back.png");

            new Converter().PngToTgaFile(png, tga, fix);
            byte[] file = File.ReadAllBytes(tga);
            Assert.Equal(46, file[0]);
            Assert.Equal(1, file[1]);
            // Masking the low three bits accepts type 1 and its run-length form 9 alike (9 & 7 =
            // 1).
            Assert.Equal(1, file[2] & 7);
            // The map holds 256 entries of 32 bits, though the picture uses four colours.
            Assert.Equal(256, BitConverter.ToUInt16(file, 5));
            Assert.Equal(32, file[7]);
            Assert.Equal(storedWidth, BitConverter.ToUInt16(file, 12));
            Assert.Equal("SOMH", Encoding.ASCII.GetString(file, 18, 4));
            // Bytes 22-23 are ID bytes 4-5, the real width, which stays 20 even where byte 12 says
            // 32.
            Assert.Equal(20, BitConverter.ToUInt16(file, 22));

            new Converter().TgaToPngFile(tga, back, fix);
            Images.AssertStripes(back);
        }

        /// <summary>
        /// Both cases must take the true-colour path, type 2 with no map and 32-bit pixels: four
        /// colours with highQuality true, or 320 colours with highQuality left null.
        /// </summary>
        [Theory]
        [InlineData(true, false)]
        [InlineData(null, true)]
        public void ArgbPathPremultipliesUnderFix1(bool? highQuality, bool manyColors)
        {
            // 20x16 pixels of distinct colours are 320 colours, past the 256 of a palette.
            int height = manyColors ? 16 : 10;
            string png = Images.WritePng(Path.Combine(folder, "a.png"), 20, height, manyColors);
            string tga = Path.Combine(folder, "a.tga");
            string back = Path.Combine(folder, "back.png");

            new Converter().PngToTgaFile(png, tga, 1, highQuality);
            byte[] file = File.ReadAllBytes(tga);
            Assert.Equal(new byte[] { 46, 0, 2 }, file[..3]);
            Assert.Equal(0, BitConverter.ToUInt16(file, 5));
            Assert.Equal(32, file[16]);
            Assert.Equal(20, BitConverter.ToUInt16(file, 22));
            if (!manyColors)
            {
                // Pixel (10, 0), green 200 at alpha 128, is stored B, G, R, A premultiplied.
                byte[] pixel = file[(64 + 10 * 4)..(64 + 11 * 4)];
                // Pixels start at 64, after the 18-byte header and the 46-byte ID; (10, 200, 30)
                // times 128/255 gives about 5, 100, 15, stored as 15, 100, 5.
                Assert.Equal(new byte[] { 15, 100, 5, 128 }, pixel, (a, b) => Math.Abs(a - b) <= 1);
            }

            new Converter().TgaToPngFile(tga, back, 1);
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(back))
                Assert.Equal(new System.Drawing.Size(20, height), bitmap.Size);
        }

        /// <summary>
        /// Each conversion writes over its source under the same name, so a.png holds a TGA between
        /// the passes; bad.png fails alone without stopping the walk, and three files in all means
        /// nothing extra is left.
        /// </summary>
        [Fact]
        public void DirectoryConversionsWorkInPlaceThroughSubfolders()
        {
            string a = Images.WritePng(Path.Combine(folder, "a.png"));
            string b = Images.WritePng(Path.Combine(folder, "sub", "b.png"));
            string bad = Path.Combine(folder, "sub", "bad.png");
            File.WriteAllText(bad, "not an image");

            new Converter().PngToTgaDir(folder, 1);
            Assert.All(new[] { a, b }, file => Assert.Equal("SOMH", Encoding.ASCII.GetString(File.ReadAllBytes(file), 18, 4)));

            new Converter().TgaToPngDir(folder, 1);
            Images.AssertStripes(a);
            Images.AssertStripes(b);
            Assert.Equal("not an image", File.ReadAllText(bad));
            Assert.Equal(3, Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Length);
        }

        [Theory]
        [InlineData("bad.png")]
        [InlineData(null)]
        public void FileThatIsNotTgaIsReportedAndNothingWritten(string targetName)
        {
            string source = Path.Combine(folder, "bad.tga");
            File.WriteAllBytes(source, Encoding.ASCII.GetBytes("this is not a TGA file at all"));
            string target = targetName == null ? null : Path.Combine(folder, targetName);
            // Console.Out is process-wide, so the finally puts it back even if the conversion
            // throws.
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                new Converter().TgaToPngFile(source, target);
            }
            finally
            {
                Console.SetOut(console);
            }

            Assert.Contains("Не верный формат исходного файла", output.ToString());
            // Only the source remains, whether the target is named or left null.
            Assert.Equal(new[] { source }, Directory.GetFiles(folder));
        }
    }
}
