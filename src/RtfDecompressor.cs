using System.IO;
using System.Text;

/// <summary>
/// Reads compressed RTF (the LZ77 "LZFu" format of rich text kept by mail stores, and its
/// uncompressed "MELA" form) and writes the RTF text.
/// </summary>
internal static class RtfDecompressor {
    private const uint Compressed = 0x75465A4C;
    private const uint Uncompressed = 0x414C454D;

    // The dictionary starts with this text, and writing continues after it.
    private const string InitialDictionary = "{\\rtf1\\ansi\\mac\\deff0\\deftab720{\\fonttbl;}{\\f0\\fnil \\froman \\fswiss \\fmodern \\fscript \\fdecor MS Sans SerifSymbolArialTimes New RomanCourier{\\colortbl\\red0\\green0\\blue0\r\n\\par \\pard\\plain\\f0\\fs20\\b\\i\\u\\tab\\tx";

    private static uint[] crcTable;

    /// <summary>
    /// Writes the RTF text to output; false when the header is not one of the two forms, the data
    /// ends early or the checksum of compressed data does not match.
    /// </summary>
    internal static bool DecompressStream(Stream input, Stream output) {
        BinaryReader reader = new BinaryReader(input);
        if (input.Length - input.Position < 16)
            return false;
        uint compressedSize = reader.ReadUInt32();
        uint rawSize = reader.ReadUInt32();
        uint type = reader.ReadUInt32();
        uint crc = reader.ReadUInt32();
        if (compressedSize < 12 || input.Length - input.Position < compressedSize - 12)
            return false;
        byte[] data = reader.ReadBytes((int)(compressedSize - 12));
        if (type == Uncompressed) {
            if (data.Length < rawSize)
                return false;
            output.Write(data, 0, (int)rawSize);
            return true;
        }
        if (type != Compressed || Crc(data) != crc)
            return false;
        byte[] dictionary = new byte[4096];
        int write = Encoding.ASCII.GetBytes(InitialDictionary, 0, InitialDictionary.Length, dictionary, 0);
        int position = 0;
        while (position < data.Length) {
            int control = data[position++];
            // Each bit of the control byte, lowest first: 0 is a literal byte, 1 a reference to
            // (offset << 4 | length - 2) in the dictionary; a reference to the write offset ends it.
            for (int bit = 0; bit < 8; bit++) {
                if ((control & (1 << bit)) == 0) {
                    if (position >= data.Length)
                        return false;
                    dictionary[write] = data[position++];
                    output.WriteByte(dictionary[write]);
                    write = (write + 1) % 4096;
                } else {
                    if (position + 1 >= data.Length)
                        return false;
                    int reference = data[position] << 8 | data[position + 1];
                    position += 2;
                    int offset = reference >> 4;
                    if (offset == write)
                        return true;
                    for (int index = 0; index < (reference & 15) + 2; index++) {
                        dictionary[write] = dictionary[(offset + index) % 4096];
                        output.WriteByte(dictionary[write]);
                        write = (write + 1) % 4096;
                    }
                }
            }
        }
        return false;
    }

    // CRC-32 (reflected 0xEDB88320) started at 0 and not inverted, over the compressed data.
    private static uint Crc(byte[] data) {
        if (crcTable == null) {
            uint[] table = new uint[256];
            for (uint n = 0; n < 256; n++) {
                uint value = n;
                for (int k = 0; k < 8; k++)
                    value = (value & 1) != 0 ? 0xEDB88320 ^ (value >> 1) : value >> 1;
                table[n] = value;
            }
            crcTable = table;
        }
        uint crc = 0;
        foreach (byte b in data)
            crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
        return crc;
    }
}
