/*
 * Enumerations for display settings: interface language, map orientation and the spacing of minute
 * lines.
 */
namespace PRITEDEX.Freedom.Domain
{

    public enum LanguageCode
    {

        EnGb          = 2057,
        DeDe          = 1031,
        CsCz          = 1029,
        FrFr          = 1036,
        ItIt          = 1040,
        PtPt          = 2070,
        EsEs          = 3082,
        ElGR          = 1032,
        TrTr          = 1055,
        /// <summary>
        /// NotSelected is 0, so a zeroed or default LanguageCode means no language was chosen.
        /// </summary>
        NotSelected   = 0
    }

    public enum MapOrientation
    {

        NorthUp       = 1,
        TrackUp       = 2
    }

    public enum MinuteLine
    {

        /// <summary>
        /// Each value equals its minute count, so TenMinutes cast to int is 10.
        /// </summary>
        Off           = 0,
        FiveMinutes   = 5,
        TenMinutes    = 10
    }
}
