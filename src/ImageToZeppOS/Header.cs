using System;

namespace ImageToZeppOS
{
    /// <summary>
    /// The 18-byte TGA header: byte 0 the image ID length, 1 the colour-map type, 2 the image type,
    /// 5-6 the colour-map entry count, 7 the bits of a colour-map entry, 12-15 width and height.
    /// </summary>
    public class Header
    {
        public byte[] _header = new byte[18];

        /// <summary>
        /// The file name and the note that callers pass along are not needed to read the header.
        /// </summary>
        public Header(byte[] buffer, string fileName, string note)
        {
            Array.Copy(buffer, _header, _header.Length);
        }

        public byte GetImageIDLength() => _header[0];

        public void SetImageIDLength(byte length) => _header[0] = length;

        public byte GetExistsColorMap() => _header[1];

        public byte GetImageType() => _header[2];

        public int GetColorMapCount() => _header[5] | _header[6] << 8;

        public void SetColorMapCount(int count)
        {
            _header[5] = (byte)count;
            _header[6] = (byte)(count >> 8);
        }

        public byte GetColorMapEntrySize() => _header[7];

        public void SetColorMapEntrySize(byte size) => _header[7] = size;
    }
}
