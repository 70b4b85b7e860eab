// Stand-in for Magick.NET-Q16 7.x (see Magick.NET-Q16.csproj): pixels of a Magick.NET-Q8 image with
// 16-bit channel values, scaled by 257 on the way out and divided back, rounded, on the way in.
extern alias MagickQ8;
using System.Linq;
using Q8 = MagickQ8::ImageMagick;

namespace ImageMagick
{
    public interface IPixelCollection
    {
        Pixel this[int x, int y] { get; }

        Pixel GetPixel(int x, int y);

        void SetPixel(int x, int y, ushort[] value);
    }

    internal sealed class PixelCollection : IPixelCollection
    {
        private readonly Q8.IPixelCollection<byte> _pixels;

        internal PixelCollection(Q8.IPixelCollection<byte> pixels)
        {
            _pixels = pixels;
        }

        public Pixel this[int x, int y] => GetPixel(x, y);

        public Pixel GetPixel(int x, int y) => new Pixel(_pixels.GetPixel(x, y));

        public void SetPixel(int x, int y, ushort[] value) => _pixels.SetPixel(x, y, value.Select(Pixel.ToByte).ToArray());
    }

    /// <summary>
    /// A set reaches the image at once, as the pixel of a Q16 collection does.
    /// </summary>
    public sealed class Pixel
    {
        private readonly Q8.IPixel<byte> _pixel;

        internal Pixel(Q8.IPixel<byte> pixel)
        {
            _pixel = pixel;
        }

        public int Channels => (int)_pixel.Channels;

        public ushort this[int channel] => GetChannel(channel);

        public ushort GetChannel(int channel) => (ushort)(_pixel.GetChannel((uint)channel) * 257);

        public void SetChannel(int channel, ushort value) => _pixel.SetChannel((uint)channel, ToByte(value));

        internal static byte ToByte(ushort value) => (byte)((value + 128) / 257);
    }
}
