/*
 * Splash view whose members are all write-only, so text, colours and button states are pushed to
 * it and never read back. Charts, airfield and airspace each get a status text and colour.
 * Airfield and airspace also get an update date with a title, and charts get a status title. Three
 * flags set button enabling and OK visibility.
 */
using Garvelin.Components.Common;
using Garvelin.Core;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Settings;
using PRITEDEX.Freedom.Service;
using System.Drawing;

namespace PRITEDEX.Freedom.Presentation
{
    public interface ISplashScreenView
    {
        #region UI Properties
        string Disclaimer { set; }

        string ChartsStatus { set; }


        Color ChartStatusForecolour { set; }

        string AirfieldUpdateDate { set; }

        string AirfieldStatus { set; }

        Color AirfieldStatusForecolour { set; }

        string AirspaceUpdateDate { set; }

        string AirspaceStatus { set; }

        Color AirspaceStatusForecolour { set; }

        string ChartsStatusTitle { set; }

        string AirfieldUpdateDateTitle { set; }

        string AirspaceUpdateDateTitle { set; }

        bool ButtonsEnabled { set; }

        bool OKButtonEnabled { set; }

        bool OKButtonVisible { set; }
        #endregion
    }
}
