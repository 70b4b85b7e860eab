// Stand-in for Magick.NET-Q16 7.x (see Magick.NET-Q16.csproj): the image members Converter.cs calls,
// each handed on to a Magick.NET-Q8 image.
extern alias MagickQ8;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Q8 = MagickQ8::ImageMagick;

namespace ImageMagick
{
    public interface IMagickImage
    {
    }

    public sealed class MagickImage : IMagickImage
    {
        private readonly Q8.MagickImage _image;

        private MagickImage(Q8.IMagickImage<byte> image)
        {
            _image = (Q8.MagickImage)image;
        }

        public MagickImage(Stream stream) : this(new Q8.MagickImage(stream))
        {
        }

        public MagickImage(Stream stream, MagickFormat format) : this(new Q8.MagickImage(stream, Map<Q8.MagickFormat>(format)))
        {
        }

        public MagickImage(MagickImage image) : this(new Q8.MagickImage(image._image))
        {
        }

        public MagickImage(Bitmap bitmap) : this(FromBitmap(bitmap))
        {
        }

        public int Width => (int)_image.Width;

        public int Height => (int)_image.Height;

        public int ChannelCount => (int)_image.ChannelCount;

        public int TotalColors => (int)_image.TotalColors;

        public int ColormapSize => _image.ColormapSize;

        public ColorSpace ColorSpace => _image.ColorSpace == Q8.ColorSpace.sRGB ? ColorSpace.sRGB : ColorSpace.Other;

        /// <summary>
        /// Write-only here, unlike Magick.NET, whose ColorType and Format can also be read.
        /// </summary>
        public ColorType ColorType
        {
            set => _image.ColorType = Map<Q8.ColorType>(value);
        }

        public MagickFormat Format
        {
            set => _image.Format = Map<Q8.MagickFormat>(value);
        }

        public IMagickImage Clone(int width, int height) => new MagickImage(_image.CloneArea((uint)width, (uint)height));

        public IEnumerable<IMagickImage> Separate(Channels channels) =>
            _image.Separate(Map<Q8.Channels>(channels)).Select(image => (IMagickImage)new MagickImage(image));

        public void Composite(IMagickImage image, CompositeOperator compose, Channels channels) =>
            _image.Composite(((MagickImage)image)._image, Map<Q8.CompositeOperator>(compose), Map<Q8.Channels>(channels));

        public void Alpha(AlphaOption option) => _image.Alpha(Map<Q8.AlphaOption>(option));

        public MagickColor GetColormap(int index) => new MagickColor(_image.GetColormapColor(index));

        public void SetColormap(int index, MagickColor color) => _image.SetColormapColor(index, color.Color);

        public IPixelCollection GetPixels() => new PixelCollection(_image.GetPixels());

        public Bitmap ToBitmap() => new Bitmap(new MemoryStream(_image.ToByteArray(Q8.MagickFormat.Png32)));

        public void Write(string fileName) => _image.Write(fileName, _image.Format);

        public void Write(string fileName, MagickFormat format) => _image.Write(fileName, Map<Q8.MagickFormat>(format));

        private static Q8.MagickImage FromBitmap(Bitmap bitmap)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                return new Q8.MagickImage(stream.ToArray(), Q8.MagickFormat.Png);
            }
        }

        private static T Map<T>(Enum value) where T : struct, Enum => Enum.Parse<T>(value.ToString());
    }
}
