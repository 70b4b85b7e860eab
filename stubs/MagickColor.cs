// Stand-in for Magick.NET-Q16 7.x (see Magick.NET-Q16.csproj): a colour-map entry of Magick.NET-Q8.
extern alias MagickQ8;
using System.Drawing;
using Q8 = MagickQ8::ImageMagick;

namespace ImageMagick
{
    public sealed class MagickColor
    {
        internal readonly Q8.IMagickColor<byte> Color;

        /// <summary>
        /// Only code in this stub can create one, unlike Magick.NET's MagickColor, which has public
        /// constructors.
        /// </summary>
        internal MagickColor(Q8.IMagickColor<byte> color)
        {
            Color = color;
        }

        public static explicit operator Color(MagickColor color)
        {
            return System.Drawing.Color.FromArgb(color.Color.A, color.Color.R, color.Color.G, color.Color.B);
        }
    }
}
