using System;

namespace ImageToZeppOS
{
    /// <summary>
    /// The pixel bytes of a TGA from offset to the end of the file, less a TGA 2.0 footer.
    /// </summary>
    public class Image_data
    {
        public byte[] _imageData;

        public Image_data(byte[] buffer, int offset)
        {
            Footer footer = new Footer();
            int end = footer.EndsFile(buffer) ? buffer.Length - footer._footer.Length : buffer.Length;
            _imageData = new byte[end - offset];
            Array.Copy(buffer, offset, _imageData, 0, _imageData.Length);
        }
    }
}
