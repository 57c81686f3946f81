/// <summary>
/// Reading and writing of quadrilateral mapping data.
/// </summary>
internal static class QuadrilateralMappingExtensions
{
    /// <summary>
    /// Write the mapping corners and border percentages, preceded by the format version.
    /// </summary>
    public static void Write(this BinaryEncoder writer, QuadrilateralMapper mapping)
    {
        // The format version is written first so the reader can tell layouts apart. The reader
        // must keep this field order.
        writer.Write(1u);
        writer.Write(mapping.TopLeft);
        writer.Write(mapping.TopRight);
        writer.Write(mapping.BottomRight);
        writer.Write(mapping.BottomLeft);
        writer.Write(mapping.BorderPercentages);
    }

    /// <summary>
    /// Read the mapping corners and border percentages written by Write.
    /// </summary>
    public static QuadrilateralMapper ReadQuadrilateralMappingData(this HexStreamReader reader)
    {
        QuadrilateralMapper mapping = default(QuadrilateralMapper);
        uint version = reader.ReadUint();
        // For an unknown version of 0, no fields are read and a default mapping with all zeros is
        // returned. Any following data in the stream is then read from the wrong position.
        if (version >= 1)
        {
            mapping.TopLeft = reader.ReadPointF();
            mapping.TopRight = reader.ReadPointF();
            mapping.BottomRight = reader.ReadPointF();
            mapping.BottomLeft = reader.ReadPointF();
            mapping.BorderPercentages = reader.ReadSizeF();
        }
        return mapping;
    }
}
