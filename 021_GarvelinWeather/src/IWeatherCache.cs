namespace Garvelin.Weather
{
    /// <summary>
    /// Store of raw METAR and TAF reports by ICAO code; a lookup gives null when nothing fresh is
    /// held for the code.
    /// </summary>
    public interface IWeatherCache
    {
        string GetMetar(string icaoCode);

        string GetTaf(string icaoCode);

        void SaveMetar(string icaoCode, string contentText);

        void SaveTaf(string icaoCode, string contentText);
    }
}
