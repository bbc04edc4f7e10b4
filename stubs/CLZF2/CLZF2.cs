// Stands in for the CLZF2 compressor: Deflate from System.IO.Compression (not its byte format).
using System.IO;
using System.IO.Compression;

public static class CLZF2
{
    // Sets output to the compressed bytes and gives their count.
    public static int Compress(byte[] input, ref byte[] output)
    {
        MemoryStream compressed = new MemoryStream();
        using (DeflateStream deflate = new DeflateStream(compressed, CompressionMode.Compress))
        {
            deflate.Write(input, 0, input.Length);
        }

        output = compressed.ToArray();
        return output.Length;
    }

    // Sets output to the original bytes and gives their count.
    public static int Decompress(byte[] input, ref byte[] output)
    {
        MemoryStream original = new MemoryStream();
        using (DeflateStream deflate = new DeflateStream(new MemoryStream(input), CompressionMode.Decompress))
        {
            deflate.CopyTo(original);
        }

        output = original.ToArray();
        return output.Length;
    }
}
