using System;
using System.Text;

namespace ImageToZeppOS
{
    /// <summary>
    /// The image ID that follows the header. Zepp OS uses 46 bytes: "SOMH", the real width as a
    /// little-endian 16-bit number in bytes 4-5, then zeros.
    /// </summary>
    public class ImageDescription
    {
        private const string Signature = "SOMH";
        public byte[] _imageDescription;

        public ImageDescription(byte[] buffer, byte length)
        {
            _imageDescription = new byte[length];
            Array.Copy(buffer, 18, _imageDescription, 0, length);
        }

        /// <summary>
        /// The width stored in a "SOMH" ID, or -1 for any other ID.
        /// </summary>
        public int GetRealWidth()
        {
            if (_imageDescription.Length < 6 || Encoding.ASCII.GetString(_imageDescription, 0, 4) != Signature)
                return -1;
            return _imageDescription[4] | _imageDescription[5] << 8;
        }

        public void SetSize(byte length, int width)
        {
            _imageDescription = new byte[length];
            Encoding.ASCII.GetBytes(Signature).CopyTo(_imageDescription, 0);
            _imageDescription[4] = (byte)width;
            _imageDescription[5] = (byte)(width >> 8);
        }
    }
}
