using System;
using System.IO;
using System.Text;

/// <summary>
/// The output is Base64 of a 4-byte UTF-8 byte count in platform byte order, followed by the gzip
/// data. For example, "abc" starts with 03 00 00 00 on little-endian. Decompress sizes its buffer
/// from that prefix, so it only accepts Compress output.
/// </summary>
public static class GZipHelper
{
    /// <summary>
    /// Compress data.
    /// </summary>
    /// <param name="text">Text to compress</param>
    /// <returns>Compressed text</returns>
    public static string Compress(string text)
    {
        // Prepare data
        byte[] data = Encoding.UTF8.GetBytes(text);

        // We need a memory stream for source
        MemoryStream source = new MemoryStream();

        // Create compressed stream
        using (Ionic.Zlib.GZipStream compressedStream = new Ionic.Zlib.GZipStream(source, Ionic.Zlib.CompressionMode.Compress, true))
        {
            // Write compressed data into memory stream
            compressedStream.Write(data, 0, data.Length);
        }

        // Before retrieving the data move source's position to zero
        source.Position = 0;

        // Read data to a buffer
        byte[] compressedData = new byte[source.Length];

        // leaveOpen was true, so source is still readable. Disposing the gzip stream wrote its
        // trailer before this read.
        source.Read(compressedData, 0, compressedData.Length);

        // Prepare data
        byte[] buffer = new byte[compressedData.Length + 4];

        // Copy compressed data
        System.Buffer.BlockCopy(compressedData, 0, buffer, 4, compressedData.Length);

        // Write the length
        System.Buffer.BlockCopy(BitConverter.GetBytes(data.Length), 0, buffer, 0, 4);

        // Return compressed text in base64
        return Convert.ToBase64String(buffer);
    }

    /// <summary>
    /// Decompress data.
    /// </summary>
    /// <param name="text">Text</param>
    /// <returns>Decompressed text</returns>
    public static string Decompress(string text)
    {
        // Prepare data
        byte[] data = Convert.FromBase64String(text);

        // using streams for source
        using (MemoryStream memoryStream = new MemoryStream())
        {
            // Length of the text
            int length = BitConverter.ToInt32(data, 0);
            // Write source bytes
            memoryStream.Write(data, 4, data.Length - 4);
            // Prepare destination
            byte[] buffer = new byte[length];
            // Move to begining of memory stream
            memoryStream.Position = 0;
            // Create gzip stream
            using (Ionic.Zlib.GZipStream gzipStream = new Ionic.Zlib.GZipStream(memoryStream, Ionic.Zlib.CompressionMode.Decompress))
            {
                // Read data
                int offset = 0;
                int read;
                while (offset < buffer.Length && (read = gzipStream.Read(buffer, offset, buffer.Length - offset)) > 0)
                    offset += read;
            }
            // Return decompressed text
            return Encoding.UTF8.GetString(buffer);
        }
    }
}
