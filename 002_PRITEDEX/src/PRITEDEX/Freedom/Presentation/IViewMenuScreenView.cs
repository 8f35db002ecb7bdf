/*
 * Clock and Date are write-only, while PilotInfo, HoursLogged and Version can also be read back.
 */
namespace PRITEDEX.Freedom.Presentation
{
    public interface IViewMenuScreenView
    {
        #region UI Properties
        string Clock { set; }

        string Date { set; }

        string PilotInfo { set; get; }

        string HoursLogged { set; get; }

        string Version { set; get; }
        #endregion
    }
}
