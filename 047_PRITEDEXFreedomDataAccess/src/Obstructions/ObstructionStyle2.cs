namespace PRITEDEX.Freedom.DataAccess.Obstructions
{
    /// <summary>
    /// The map styles of obstructions: the point styles come first, then the line styles, so every
    /// style below LineDefaultString is a point. Each kind has a default style and one per height
    /// band (0 to 10).
    /// </summary>
    public enum ObstructionStyle2
    {
        PointDefaultString,
        PointHeight0String,
        PointHeight1String,
        PointHeight2String,
        PointHeight3String,
        PointHeight4String,
        PointHeight5String,
        PointHeight6String,
        PointHeight7String,
        PointHeight8String,
        PointHeight9String,
        PointHeight10String,
        LineDefaultString,
        LineHeight0String,
        LineHeight1String,
        LineHeight2String,
        LineHeight3String,
        LineHeight4String,
        LineHeight5String,
        LineHeight6String,
        LineHeight7String,
        LineHeight8String,
        LineHeight9String,
        LineHeight10String
    }
}
