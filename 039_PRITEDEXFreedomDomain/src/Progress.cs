/*
 * A progress callback type, plus enums for the stage of an operation and the unit its progress is
 * reported in.
 */
namespace PRITEDEX.Freedom.Domain
{
    public delegate void ProgressEventHandler(ProgressEventArgs args);

    public enum ProgressType
    {
                /// <summary>
                /// Every stage has an explicit value from 0 to 15, so Downloading is the default.
                /// </summary>
                Downloading = 0,
                Installing = 1,
                Sending = 2,
                Loading = 3,
                Complete = 4,
                Verifying = 5,
                Deleting = 6,
                Failed = 7,
                Connecting = 8,
                Extracting = 9,
                Disconnecting = 10,
                Registering = 11,
                Initial = 12,
                DataPartial = 13,
                MapGroup = 14,
                UpgradingChart = 15
    }

    public enum ProgressUnits
    {

        /// <summary>
        /// Percentage is 0, so it is the default unit.
        /// </summary>
        Percentage    = 0,
        KiloBytes     = 1,
        MegaBytes     = 2,
        Seconds       = 3,
        None          = 4,
        DBQueryPer100 = 5
    }

}
