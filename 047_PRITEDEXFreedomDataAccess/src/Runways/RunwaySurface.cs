namespace PRITEDEX.Freedom.DataAccess.Runways
{
    /// <summary>
    /// The surface of a runway as the map draws it; surfaces it does not know are Unknown.
    /// </summary>
    public enum RunwaySurface
    {
        Unknown,
        Asphalt,
        Tarmac,
        Bitumen,
        Concrete,
        Grass
    }
}
