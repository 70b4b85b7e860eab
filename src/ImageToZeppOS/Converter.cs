/*
 * Converts images between PNG and TGA with ImageMagick, then rebuilds the TGA bytes so each output
 * carries a 46-byte image ID block that receives the unpadded width and, when paletted, a
 * 256-entry 32-bit color map. PNG to TGA runs ImageAutoDetectBestFormat, which pads the width,
 * picks true-color or paletted output, writes the file and passes it to ImageFix or ImageFix_ARGB
 * for reassembly. TGA to PNG runs ImageAutoDetectReadFormat, which dispatches on the header's
 * image type and crops back to the stored width. Results are written under a side name and moved
 * over the target, and conversion errors are logged to the console, not thrown.
 */
using ImageMagick;
using ImageToZeppOS.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;

namespace ImageToZeppOS
{
    /// <summary>
    /// Conversion state lives in instance fields that one step sets and a later step reads, so two
    /// conversions running on one instance at once would mix their widths and palettes; Program
    /// creates a fresh instance per file.
    /// </summary>
    public class Converter
    {
        /// <summary>
        /// Whole contents of the last file read by ImageAutoDetectReadFormat, used only to parse
        /// its header there.
        /// </summary>
        private byte[] _streamBuffer;
        /// <summary>
        /// Source width before padding to a multiple of 16; ImageAutoDetectBestFormat sets it and
        /// ImageFix writes it into the image ID, so that reading the TGA back can crop the padding
        /// off.
        /// </summary>
        private int ImageWidth;
        public string version;
        /// <summary>
        /// Palette of the last paletted conversion, filled by PngToTga as System.Drawing colors and
        /// replayed into the rebuilt color map by ImageFix; PngToTga clears it first, so entries
        /// never carry over between files.
        /// </summary>
        private readonly List<Color> colorMapList = new List<Color>();

        public Converter()
        {
            // Builds "v Major.Minor" from the executing assembly's version; build and revision
            // numbers are left out.
            version = "v " + Assembly.GetExecutingAssembly().GetName().Version.Major.ToString() + "." + Assembly.GetExecutingAssembly().GetName().Version.Minor.ToString();
        }

        /// <summary>
        /// Entry point for TGA to PNG. A null newFilePath makes the PNG replace the source file
        /// itself, because ImageAutoDetectReadFormat then targets the source path.
        /// </summary>
        public void TgaToPngFile(string srcFilePath, string newFilePath, int fix_color = 1)
        {
            ImageAutoDetectReadFormat(srcFilePath, newFilePath, fix_color);
        }

        /// <summary>
        /// Reads the TGA header, runs the matching decoder into newFileNameFull + "itztmp", then
        /// moves that file over the target. Returns the decoder's result (the target's directory),
        /// or an empty string when no header combination matches.
        /// </summary>
        private string ImageAutoDetectReadFormat(string fileNameFull, string newFileNameFull, int fix_color)
        {
            string result = "";
            if (newFileNameFull == null)
                newFileNameFull = fileNameFull;

            if (File.Exists(fileNameFull))
            {
                try
                {
                    using (FileStream stream = File.OpenRead(fileNameFull))
                    {
                        _streamBuffer = new byte[stream.Length];
                        stream.Read(_streamBuffer, 0, (int)stream.Length);
                        Header header = new Header(_streamBuffer, Path.GetFileName(fileNameFull), "");

                        // The pairs follow TGA header codes: image type 1 is uncompressed
                        // color-mapped, 2 is uncompressed true-color and 9 is run-length
                        // color-mapped, each checked together with the matching color-map flag;
                        // any other pair runs no decoder and leaves no temp file.
                        if (header.GetExistsColorMap() == 1 && header.GetImageType() == 1)
                            result = TgaToPng(fileNameFull, newFileNameFull + "itztmp", fix_color);
                        if (header.GetExistsColorMap() == 0 && header.GetImageType() == 2)
                            result = TgaARGBToPng(fileNameFull, newFileNameFull + "itztmp", fix_color);
                        if (header.GetExistsColorMap() == 1 && header.GetImageType() == 9)
                            result = TgaToPng(fileNameFull, newFileNameFull + "itztmp", fix_color);

                        // The stream is closed before the move, so the target can be deleted and
                        // replaced even when it is the source file.
                        // The target is deleted only when the temp file was written, so a failed
                        // decode keeps the source.
                        stream.Close();
                        if (File.Exists(newFileNameFull) && File.Exists(newFileNameFull + "itztmp"))
                            File.Delete(newFileNameFull);
                        File.Move(newFileNameFull + "itztmp", newFileNameFull);
                    }
                }
                catch (Exception ex)
                {
                    // Errors are printed and swallowed, including one from the File.Move above
                    // when no decoder wrote the temp file, so the caller only sees that no output
                    // appeared.
                    Console.WriteLine("Не верный формат исходного файла" + Environment.NewLine + ex?.ToString());
                }
            }
            return result;
        }

        /// <summary>
        /// True-color decoder: reads the file once raw to get the stored width from the image ID,
        /// then once through Magick to decode it, and writes a 32-bit PNG cropped to that width.
        /// </summary>
        private string TgaARGBToPng(string file, string targetFile, int fix_color)
        {
            if (File.Exists(file))
            {
                try
                {
                    MagickImage image;
                    // Stays -1 unless the ID block yields a positive width; -1 and 0 both skip the
                    // crop below.
                    int realWidth = -1;
                    using (FileStream stream = File.OpenRead(file))
                    {
                        byte[] buffer = new byte[stream.Length];
                        stream.Read(buffer, 0, (int)stream.Length);
                        Header header = new Header(buffer, Path.GetFileName(file), "");
                        ImageDescription description = new ImageDescription(buffer, header.GetImageIDLength());
                        realWidth = description.GetRealWidth();
                    }

                    using (FileStream stream = File.OpenRead(file))
                    {
                        image = new MagickImage(stream, MagickFormat.Tga);
                    }
                    image.Format = MagickFormat.Png32;

                    // Undoes the padding added on the PNG to TGA path: for a TGA stored 400 wide
                    // with a stored width of 390, Clone(390, height) keeps the leftmost 390
                    // columns.
                    if (realWidth > 0 && realWidth != image.Width)
                    {
                        int height = image.Height;
                        image = (MagickImage)image.Clone(realWidth, height);
                    }
                    image.Write(targetFile);
                }
                catch (Exception ex)
                {
                    // Exceptions carrying that one fixed message are dropped silently; all others
                    // are printed with the target's name.
                    if (ex.Message != "Отсутствует карта цветов")
                    {
                        Console.WriteLine("Не верный формат исходного файла." + Environment.NewLine +
                            "Файл \"" + Path.GetFileName(targetFile) + "\" не был сохранен." + Environment.NewLine +
                            ex?.ToString());
                    }
                }
            }
            // Returns the target's directory whether or not the write succeeded, so the value does
            // not signal success.
            return Path.GetDirectoryName(targetFile);
        }

        /// <summary>
        /// Color-mapped decoder. It reads the raw header for the color-map count and stored width,
        /// decodes with Magick and crops like TgaARGBToPng, then post-processes by fix_color: 1
        /// swaps red and blue, 2 keeps the channels, 3 transposes a 256-entry palette; any other
        /// value writes no file.
        /// </summary>
        private string TgaToPng(string file, string targetFile, int fix_color)
        {
            if (File.Exists(file))
            {
                try
                {
                    MagickImage image;
                    int realWidth = -1;
                    bool hasColorMap = true;
                    IMagickImage blueChannel, redChannel, alphaSource;

                    using (FileStream stream = File.OpenRead(file))
                    {
                        byte[] buffer = new byte[stream.Length];
                        stream.Read(buffer, 0, (int)stream.Length);
                        Header header = new Header(buffer, Path.GetFileName(file), "");
                        // A zero color-map count makes each mode below copy alpha from
                        // alphaSource.
                        if (header.GetColorMapCount() == 0)
                            hasColorMap = false;
                        ImageDescription description = new ImageDescription(buffer, header.GetImageIDLength());
                        realWidth = description.GetRealWidth();
                    }

                    using (FileStream stream = File.OpenRead(file))
                    {
                        image = new MagickImage(stream, MagickFormat.Tga);
                    }
                    image.Format = MagickFormat.Png32;

                    if (realWidth > 0 && realWidth != image.Width)
                    {
                        int height = image.Height;
                        image = (MagickImage)image.Clone(realWidth, height);
                    }

                    // Channels are separated before any composite, so the swap reads the original
                    // red and blue rather than values already overwritten; alphaSource is a
                    // second, separate copy of the red channel.
                    blueChannel = image.Separate(Channels.Blue).First();
                    redChannel = image.Separate(Channels.Red).First();
                    alphaSource = image.Separate(Channels.Red).First();

                    if (fix_color == 1)
                    {
                        image.Composite(redChannel, CompositeOperator.Replace, Channels.Blue);
                        image.Composite(blueChannel, CompositeOperator.Replace, Channels.Red);
                        if (!hasColorMap)
                            image.Composite(alphaSource, CompositeOperator.CopyAlpha, Channels.Alpha);
                        image.Write(targetFile, MagickFormat.Png);
                    }

                    if (fix_color == 2)
                    {
                        if (!hasColorMap)
                            image.Composite(alphaSource, CompositeOperator.CopyAlpha, Channels.Alpha);
                        image.Write(targetFile, MagickFormat.Png);
                    }

                    if (fix_color == 3)
                    {
                        // Only a full 256-entry palette is transposed; smaller palettes pass
                        // through unchanged.
                        if (image.ColormapSize == 256)
                        {
                            // транспонирование палитры 16x16
                            MagickColor[,] palette = new MagickColor[16, 16];
                            int index = 0;
                            // Treats the palette as a 16 by 16 grid: old index x*16+y is written
                            // to y*16+x, so entry 1 moves to 16 and entry 16 moves to 1, while
                            // diagonal entries such as 17 stay put.
                            for (int x = 0; x < 16; x++)
                            {
                                for (int y = 0; y < 16; y++)
                                {
                                    palette[x, y] = image.GetColormap(index);
                                    index++;
                                }
                            }

                            index = 0;
                            for (int y = 0; y < 16; y++)
                            {
                                for (int x = 0; x < 16; x++)
                                {
                                    image.SetColormap(index, palette[x, y]);
                                    index++;
                                }
                            }
                        }

                        if (!hasColorMap)
                            image.Composite(alphaSource, CompositeOperator.CopyAlpha, Channels.Alpha);

                        image.Format = MagickFormat.Png32;
                        // Writes to targetFile + "_temp", reloads that as Png32 and writes the
                        // final file from the reloaded copy, so the target is a 32-bit PNG; the
                        // temp file is deleted afterwards.
                        image.Write(targetFile + "_temp", MagickFormat.Png);
                        using (FileStream stream = File.OpenRead(targetFile + "_temp"))
                        {
                            image = new MagickImage(stream, MagickFormat.Png32);
                            image.Write(targetFile, MagickFormat.Png32);
                        }
                        File.Delete(targetFile + "_temp");
                    }
                }
                catch (Exception ex)
                {
                    if (ex.Message != "Отсутствует карта цветов")
                    {
                        Console.WriteLine("Не верный формат исходного файла." + Environment.NewLine +
                            "Файл \"" + Path.GetFileName(targetFile) + "\" не был сохранен." + Environment.NewLine +
                            ex?.ToString());
                    }
                }
            }
            return Path.GetDirectoryName(targetFile);
        }

        /// <summary>
        /// Entry point for PNG to TGA. Width padding is on only for fix_color 1, and a null
        /// highQuality lets the color count pick the format against boundaryColorCount.
        /// </summary>
        public void PngToTgaFile(string srcFilePath, string newFilePath, int fix_color = 1, bool? highQuality = null, int boundaryColorCount = 256)
        {
            bool fixSize = fix_color == 1;
            ImageAutoDetectBestFormat(srcFilePath, newFilePath, fixSize, fix_color, highQuality, boundaryColorCount);
        }

        /// <summary>
        /// Returns the written TGA path, or null when the source is missing, the format is rejected
        /// or an error occurs. A null target makes the TGA overwrite the source.
        /// </summary>
        private string ImageAutoDetectBestFormat(string fileNameFull, string newFileNameFull, bool fix_size, int fix_color, bool? highQuality, int boundaryColorCount)
        {
            if (newFileNameFull == null)
                newFileNameFull = fileNameFull;

            if (!File.Exists(fileNameFull))
                return null;

            try
            {
                MagickImage image;
                using (FileStream stream = File.OpenRead(fileNameFull))
                {
                    image = new MagickImage(stream);
                }

                // Stored before padding, so both the field and originalWidth keep the true width
                // for the image ID.
                ImageWidth = image.Width;
                int originalWidth = ImageWidth;
                int width = ImageWidth;
                int height = image.Height;

                if (fix_size)
                {
                    // ширина должна быть кратна 16
                    while (width % 16 != 0)
                        width++;

                    // Padding draws the image at the top-left of a larger System.Drawing bitmap,
                    // so the extra columns stay as the new bitmap's empty pixels; for width 390
                    // the loop stops at 400, which is 25 blocks of 16.
                    if (ImageWidth != width)
                    {
                        using (Bitmap source = image.ToBitmap())
                        using (Bitmap padded = new Bitmap(width, height))
                        using (Graphics graphics = Graphics.FromImage(padded))
                        {
                            graphics.DrawImage(source, 0, 0, source.Width, source.Height);
                            image = new MagickImage(padded);
                        }
                    }
                }

                // highQuality true forces true-color and false forces paletted output; with null,
                // an image of 300 distinct colors at the default threshold of 256 goes true-color,
                // and one of 255 colors goes paletted.
                if (highQuality == true || (highQuality == null && image.TotalColors >= boundaryColorCount))
                {
                    fileNameFull = PngToTgaARGB(fileNameFull, newFileNameFull, image, fix_color);
                    // Receives originalWidth rather than the padded width; if PngToTgaARGB
                    // returned null, File.Exists(null) is false and this call does nothing.
                    ImageFix_ARGB(fileNameFull, originalWidth);
                    return fileNameFull;
                }

                fileNameFull = PngToTga(fileNameFull, newFileNameFull, image, fix_color);
                // ImageFix reads colorMapList and ImageWidth, so it has to follow PngToTga on the
                // same instance.
                if (fileNameFull != null)
                    ImageFix(fileNameFull, fix_color);
                return fileNameFull;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Не верный формат исходного файла" + Environment.NewLine + ex?.ToString());
            }
            return null;
        }

        /// <summary>
        /// Gives the image an alpha channel if it lacks one, rejects any image that is not sRGB or
        /// still lacks four channels, premultiplies colors by alpha in mode 1, and writes the TGA
        /// through Magick.
        /// </summary>
        private string PngToTgaARGB(string fileNameFull, string newFileName, MagickImage image, int fix_color)
        {
            try
            {
                if (image.ChannelCount != 4)
                {
                    image.Format = MagickFormat.Png32;
                    image.Alpha(AlphaOption.On);
                }

                if (image.ColorSpace != ColorSpace.sRGB || image.ChannelCount != 4)
                {
                    Console.WriteLine("Изображение не должно быть монохромным и должно быть в формате 32bit" + Environment.NewLine + fileNameFull);
                    return null;
                }

                if (fix_color == 1)
                {
                    IPixelCollection pixels = image.GetPixels();
                    for (int x = 0; x < image.Width; x++)
                    {
                        for (int y = 0; y < image.Height; y++)
                        {
                            ushort red = pixels[x, y].GetChannel(0);
                            ushort green = pixels[x, y].GetChannel(1);
                            ushort blue = pixels[x, y].GetChannel(2);
                            ushort alpha = pixels[x, y].GetChannel(3);
                            // Channels are 16-bit here, so alpha/65535 is a factor from 0 to 1:
                            // red 65535 at alpha 32767 gives a factor near 0.5 and red 32767, and
                            // fully transparent pixels become black.
                            float alphaFactor = alpha / 65535f;
                            red = (ushort)(red * alphaFactor);
                            green = (ushort)(green * alphaFactor);
                            blue = (ushort)(blue * alphaFactor);
                            pixels[x, y].SetChannel(0, red);
                            pixels[x, y].SetChannel(1, green);
                            pixels[x, y].SetChannel(2, blue);
                            pixels[x, y].SetChannel(3, alpha);
                        }
                    }
                }

                image.Write(newFileName, MagickFormat.Tga);
                return newFileName;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Не верный формат исходного файла" + Environment.NewLine + ex?.ToString());
            }
            return null;
        }

        /// <summary>
        /// Rebuilds a true-color TGA as the header, a 46-byte image ID holding imageWidth, then the
        /// pixel bytes from after the old ID, with the color-map count and entry size cleared; it
        /// writes to fileNameFull + "itztmp" and moves that over the file.
        /// </summary>
        private void ImageFix_ARGB(string fileNameFull, int imageWidth)
        {
            if (File.Exists(fileNameFull))
            {
                try
                {
                    using (FileStream stream = File.OpenRead(fileNameFull))
                    {
                        byte[] buffer = new byte[stream.Length];
                        stream.Read(buffer, 0, (int)stream.Length);
                        Header header = new Header(buffer, "", "");
                        ImageDescription description = new ImageDescription(buffer, header.GetImageIDLength());
                        byte imageIdLength = header.GetImageIDLength();
                        // Pixel data is taken to start right after the 18-byte TGA header and the
                        // old ID, with no color map between them.
                        Image_data imageData = new Image_data(buffer, 18 + imageIdLength);

                        header.SetImageIDLength(46);
                        description.SetSize(46, imageWidth);
                        header.SetColorMapCount(0);
                        header.SetColorMapEntrySize(0);

                        // The buffer is sized as 18 + 46 + data, so the header array must be 18
                        // bytes and the ID array 46 bytes for the three copies to fill it exactly.
                        byte[] newFile = new byte[18 + header.GetImageIDLength() + imageData._imageData.Length];
                        header._header.CopyTo(newFile, 0);
                        int offset = header._header.Length;
                        description._imageDescription.CopyTo(newFile, offset);
                        offset += description._imageDescription.Length;
                        imageData._imageData.CopyTo(newFile, offset);

                        if (newFile != null && newFile.Length != 0)
                        {
                            using (FileStream output = File.OpenWrite(fileNameFull + "itztmp"))
                            {
                                output.Write(newFile, 0, newFile.Length);
                                output.Flush();
                            }
                        }
                    }

                    if (File.Exists(fileNameFull))
                        File.Delete(fileNameFull);
                    File.Move(fileNameFull + "itztmp", fileNameFull);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(FormStrings.Message_ImageFix_Error + Environment.NewLine + ex?.ToString());
                }
            }
        }

        /// <summary>
        /// Quantizes the image to a palette through Magick, keeps a copy of the palette in
        /// colorMapList, and writes a paletted TGA; it returns the path written, or null. If
        /// quantizing leaves the image non-sRGB, the first pixel is nudged off gray and the image
        /// is quantized again.
        /// </summary>
        private string PngToTga(string fileNameFull, string newFileName, MagickImage image, int fix_color)
        {
            if (File.Exists(fileNameFull))
            {
                colorMapList.Clear();
                try
                {
                    // Unquantized copy, used to restart from the original pixels when the first
                    // attempt is not sRGB.
                    MagickImage original = new MagickImage(image);
                    Pixel firstPixel = image.GetPixels().GetPixel(0, 0);
                    bool twoColorFix = false;
                    image.ColorType = ColorType.Palette;

                    if (image.ColorSpace != ColorSpace.sRGB)
                    {
                        // изменение первого пикселя, чтобы изображение не стало монохромным
                        image = original;
                        ushort[] pixelValues;
                        // Channel 2 is shifted by 256 on the 0 to 65535 scale, down when above 256
                        // and up otherwise, so it stays in range: 60000 becomes 59744 and 100
                        // becomes 356. Only the three-channel, upward case sets twoColorFix.
                        if (firstPixel[2] > 256)
                        {
                            if (firstPixel.Channels == 4)
                                pixelValues = new ushort[] { firstPixel[0], firstPixel[1], (ushort)(firstPixel[2] - 256), firstPixel[3] };
                            else
                                pixelValues = new ushort[] { firstPixel[0], firstPixel[1], (ushort)(firstPixel[2] - 256) };
                        }
                        else if (firstPixel.Channels == 4)
                        {
                            pixelValues = new ushort[] { firstPixel[0], firstPixel[1], (ushort)(firstPixel[2] + 256), firstPixel[3] };
                        }
                        else
                        {
                            pixelValues = new ushort[] { firstPixel[0], firstPixel[1], (ushort)(firstPixel[2] + 256) };
                            twoColorFix = true;
                        }

                        image.GetPixels().SetPixel(0, 0, pixelValues);
                        image.ColorType = ColorType.Palette;

                        if (image.ColorSpace != ColorSpace.sRGB)
                        {
                            Console.WriteLine("Изображение не должно быть монохромным и должно быть в формате 32bit" + Environment.NewLine + fileNameFull);
                            return null;
                        }
                    }

                    for (int i = 0; i < image.ColormapSize; i++)
                        colorMapList.Add((Color)image.GetColormap(i));

                    // Mode 3 pads the list to 256 entries with fully transparent black; a 40-color
                    // palette gains 216 of them.
                    while (fix_color == 3 && colorMapList.Count < 256)
                        colorMapList.Add(Color.FromArgb(0, 0, 0, 0));

                    // When the nudge was applied to a three-channel image and the palette has
                    // exactly two entries, both entries get alpha 0 and keep their RGB.
                    if (twoColorFix && colorMapList.Count == 2)
                    {
                        colorMapList[0] = Color.FromArgb(0, colorMapList[0].R, colorMapList[0].G, colorMapList[0].B);
                        colorMapList[1] = Color.FromArgb(0, colorMapList[1].R, colorMapList[1].G, colorMapList[1].B);
                    }

                    image.Write(newFileName, MagickFormat.Tga);
                    return newFileName;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Не верный формат исходного файла" + Environment.NewLine + ex?.ToString());
                }
            }
            return null;
        }

        /// <summary>
        /// Rebuilds a paletted TGA written by PngToTga. It splits the file into header, ID, color
        /// map and pixel data, sets a 46-byte ID holding ImageWidth, replaces the map with
        /// colorMapList resized through ColorsFix to 256 entries of 32 bits, and writes all four
        /// parts to a side file that then replaces the original.
        /// </summary>
        private void ImageFix(string fileNameFull, int fix_color)
        {
            if (File.Exists(fileNameFull))
            {
                try
                {
                    using (FileStream stream = File.OpenRead(fileNameFull))
                    {
                        byte[] buffer = new byte[stream.Length];
                        stream.Read(buffer, 0, (int)stream.Length);
                        Header header = new Header(buffer, "", "");
                        ImageDescription description = new ImageDescription(buffer, header.GetImageIDLength());
                        int colorMapCount = header.GetColorMapCount();
                        byte colorMapEntrySize = header.GetColorMapEntrySize();
                        byte imageIdLength = header.GetImageIDLength();
                        // The color map starts after the 18-byte header and the old ID; its byte
                        // length, which depends on the count and the entry size, locates the pixel
                        // data.
                        ColorMap colorMap = new ColorMap(buffer, colorMapCount, colorMapEntrySize, 18 + imageIdLength);
                        int colorMapLength = colorMap._colorMap.Length;
                        Image_data imageData = new Image_data(buffer, 18 + imageIdLength + colorMapLength);

                        header.SetImageIDLength(46);
                        description.SetSize(46, ImageWidth);

                        int newColorMapCount = 256;
                        bool colorsFix = true;
                        header.SetColorMapCount(newColorMapCount);
                        byte newEntrySize = 32;
                        // RestoreColor loads colorMapList into the map before ColorsFix reshapes
                        // it to 256 entries of 32 bits; the header then gets that entry size.
                        colorMap.RestoreColor(colorMapList);
                        colorMap.ColorsFix(colorsFix, newColorMapCount, newEntrySize, fix_color);
                        header.SetColorMapEntrySize(newEntrySize);

                        // Follows the same layout rule as ImageFix_ARGB, with the rebuilt color
                        // map placed between the ID and the pixel data.
                        byte[] newFile = new byte[18 + header.GetImageIDLength() + colorMap._colorMap.Length + imageData._imageData.Length];
                        header._header.CopyTo(newFile, 0);
                        int offset = header._header.Length;
                        description._imageDescription.CopyTo(newFile, offset);
                        offset += description._imageDescription.Length;
                        colorMap._colorMap.CopyTo(newFile, offset);
                        offset += colorMap._colorMap.Length;
                        imageData._imageData.CopyTo(newFile, offset);

                        if (newFile != null && newFile.Length != 0)
                        {
                            using (FileStream output = File.OpenWrite(fileNameFull + "itztmp"))
                            {
                                output.Write(newFile, 0, newFile.Length);
                                output.Flush();
                            }
                        }
                    }

                    if (File.Exists(fileNameFull))
                        File.Delete(fileNameFull);
                    File.Move(fileNameFull + "itztmp", fileNameFull);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(FormStrings.Message_ImageFix_Error + Environment.NewLine + ex?.ToString());
                }
            }
        }

        /// <summary>
        /// Converts every matching file up to five folder levels below dirName in place: each one
        /// goes to filePath + "_temp", and that file then replaces it.
        /// </summary>
        public void TgaToPngDir(string dirName, int fix_color = 1)
        {
            foreach (string relativePath in GetRecursFiles(dirName, "*.png", 5, dirName))
            {
                string filePath = dirName + relativePath;
                if (File.Exists(filePath))
                {
                    ImageAutoDetectReadFormat(filePath, filePath + "_temp", fix_color);
                    // A file that failed to decode has no "_temp" and is kept as it is.
                    if (!File.Exists(filePath + "_temp"))
                        continue;
                    if (File.Exists(filePath))
                        File.Delete(filePath);
                    File.Move(filePath + "_temp", filePath);
                }
            }
        }

        /// <summary>
        /// Uses the same in-place scheme for PNG to TGA, with the format chosen automatically at
        /// the default threshold of 256 colors and padding only for fix_color 1.
        /// </summary>
        public void PngToTgaDir(string dirName, int fix_color = 1)
        {
            List<string> files = GetRecursFiles(dirName, "*.png", 5, dirName);
            bool fixSize = fix_color == 1;
            foreach (string relativePath in files)
            {
                string filePath = dirName + relativePath;
                if (File.Exists(filePath))
                {
                    ImageAutoDetectBestFormat(filePath, filePath + "_temp", fixSize, fix_color, null, 256);
                    // A file that failed to convert has no "_temp" and is kept as it is.
                    if (!File.Exists(filePath + "_temp"))
                        continue;
                    if (File.Exists(filePath))
                        File.Delete(filePath);
                    File.Move(filePath + "_temp", filePath);
                }
            }
        }

        /// <summary>
        /// Collects files matching mask, listing each subfolder's files before the folder's own.
        /// depth counts how many levels below start_path are searched: 5 reaches five nested
        /// levels, and a negative depth returns an empty list. Errors are printed, and the files
        /// gathered so far are returned.
        /// </summary>
        private List<string> GetRecursFiles(string start_path, string mask, int depth, string relative_path)
        {
            List<string> files = new List<string>();
            if (depth < 0)
                return files;
            depth--;

            try
            {
                foreach (string folder in Directory.GetDirectories(start_path))
                    files.AddRange(GetRecursFiles(folder, mask, depth, relative_path));

                foreach (string file in Directory.GetFiles(start_path, mask))
                {
                    // Strips relative_path from each full path: with relative_path C:\img, the
                    // file C:\img\a\b.png becomes \a\b.png, which callers prefix with dirName
                    // again. When relative_path has 3 characters or fewer, as a drive root does,
                    // full paths are kept.
                    if (relative_path.Length > 3)
                        files.Add(file.Replace(relative_path, ""));
                    else
                        files.Add(file);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return files;
        }
    }
}
