/*
 * Auto-download option as a nullable bool, so null is a third state besides true and false.
 */
namespace PRITEDEX.Freedom.Presentation
{
    public interface IWeatherOptionsView
    {
        #region UI Properties
        bool? AutoDownload { get; set; }
        #endregion
    }
}
