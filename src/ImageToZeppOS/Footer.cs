using System.Linq;
using System.Text;

namespace ImageToZeppOS
{
    /// <summary>
    /// The 26-byte TGA 2.0 footer: the extension and developer area offsets, then
    /// "TRUEVISION-XFILE." and a zero byte.
    /// </summary>
    public class Footer
    {
        private const int SignatureOffset = 8;
        public byte[] _footer = new byte[26];

        public Footer()
        {
            Encoding.ASCII.GetBytes("TRUEVISION-XFILE.\0").CopyTo(_footer, SignatureOffset);
        }

        /// <summary>
        /// Whether the file ends with a footer, whatever its area offsets.
        /// </summary>
        public bool EndsFile(byte[] buffer)
        {
            return buffer.Length >= _footer.Length &&
                buffer.Skip(buffer.Length - _footer.Length + SignatureOffset).SequenceEqual(_footer.Skip(SignatureOffset));
        }
    }
}
