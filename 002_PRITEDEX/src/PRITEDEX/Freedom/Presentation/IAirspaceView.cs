/*
 * Two show/hide pairs of airspace text displays; the Show methods pass the text, and only
 * ShowAirspaceInfo passes a colour flag.
 */
namespace PRITEDEX.Freedom.Presentation
{
    public interface IAirspaceView
    {
        void ShowAirspaceInfo(bool switchColor, string display);
        void HideAirspaceInfo();

        void ShowAirspaceInInfo(string display);
        void HideAirspaceInInfo();
    }
}
