// Stand-in for Magick.NET-Q16 7.x (see Magick.NET-Q16.csproj): the enum values Converter.cs uses.
// MagickImage maps each one by name onto Magick.NET-Q8's enum of the same name.
namespace ImageMagick
{
    public enum MagickFormat { Png, Png32, Tga }

    public enum Channels { Red, Blue, Alpha }

    public enum CompositeOperator { Replace, CopyAlpha }

    public enum AlphaOption { On }

    public enum ColorType { Palette }

    /// <summary>
    /// Any colour space other than sRGB reports Other.
    /// </summary>
    public enum ColorSpace { Other, sRGB }
}
