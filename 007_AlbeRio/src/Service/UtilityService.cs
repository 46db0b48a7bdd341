/*
 * Converts text to and from a compact Base64 form. The UTF-8 bytes are gzip-compressed and
 * prefixed with a 4-byte count of the uncompressed bytes. DecompressString reverses CompressString
 * and expects that exact layout. Null or empty input is returned unchanged by both methods.
 */
using System.IO;
using System.IO.Compression;
using System.Text;
using System;

namespace AlbeRio.Service
{
    public class UtilityService
    {
        #region Compress & Decompress String

        public string CompressString(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            byte[] buffer = Encoding.UTF8.GetBytes(text);
            MemoryStream ms = new MemoryStream();
            // leaveOpen is true so the MemoryStream stays usable after the GZipStream is disposed.
            // The disposal must come first, because it flushes the gzip trailer before the bytes
            // are read back.
            using (GZipStream zip = new GZipStream(ms, CompressionMode.Compress, true))
            {
                zip.Write(buffer, 0, buffer.Length);
            }

            ms.Position = 0;
            byte[] compressed = new byte[ms.Length];
            ms.Read(compressed, 0, compressed.Length);

            byte[] gzBuffer = new byte[compressed.Length + 4];
            System.Buffer.BlockCopy(compressed, 0, gzBuffer, 4, compressed.Length);
            // The first 4 bytes hold the uncompressed byte count in the machine's byte order, e.g.
            // "héllo" is 6 UTF-8 bytes, so the prefix encodes 6.
            System.Buffer.BlockCopy(BitConverter.GetBytes(buffer.Length), 0, gzBuffer, 0, 4);
            return Convert.ToBase64String(gzBuffer);
        }
        public string DecompressString(string compressedText)
        {
            if (string.IsNullOrEmpty(compressedText))
                return compressedText;
            byte[] gzBuffer = Convert.FromBase64String(compressedText);
            using (MemoryStream ms = new MemoryStream())
            {
                // The length prefix sizes the output buffer before any decompression takes place.
                int msgLength = BitConverter.ToInt32(gzBuffer, 0);
                // Only the bytes after the 4-byte prefix are gzip data.
                ms.Write(gzBuffer, 4, gzBuffer.Length - 4);

                byte[] buffer = new byte[msgLength];

                ms.Position = 0;
                using (GZipStream zip = new GZipStream(ms, CompressionMode.Decompress))
                {
                    // Reads repeat until the whole buffer is filled or the stream ends.
                    int offset = 0;
                    int read;
                    while (offset < buffer.Length && (read = zip.Read(buffer, offset, buffer.Length - offset)) > 0)
                        offset += read;
                }

                return Encoding.UTF8.GetString(buffer);
            }
        }
        #endregion
    }
}
