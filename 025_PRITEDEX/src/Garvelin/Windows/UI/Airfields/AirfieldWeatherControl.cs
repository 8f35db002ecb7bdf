using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Garvelin.Windows.UI.Airfields
{
    /// <summary>
    /// An airfield's current weather: the airfield's name over its latest METAR (the report
    /// without its time line), or the report of a decoded weather when one is given.
    /// </summary>
    public class AirfieldWeatherControl : UserControl
    {
        private readonly Label _title;
        private readonly Label _report;
        private string _metar;
        private PRITEDEX.Freedom.Domain.Weather _weather;

        public AirfieldWeatherControl()
        {
            _title = new Label { Dock = DockStyle.Top, Height = 18, Font = new Font(Font, FontStyle.Bold) };
            _report = new Label { Dock = DockStyle.Fill, Name = "_lblMetar" };
            Controls.Add(_report);
            Controls.Add(_title);
        }

        public string AirfieldName
        {
            get { return _title.Text; }
            set { _title.Text = value ?? string.Empty; }
        }

        /// <summary>
        /// The raw METAR (time line, then report); none, or a time line alone, shows "No METAR available".
        /// </summary>
        public string Metar
        {
            get { return _metar; }
            set
            {
                _metar = value;
                string[] lines = value?.Replace("\r\n", "\n").Split('\n');
                // A value of one line is the report itself. A time line with no report (the weather
                // cache's stub for a station without one) is no report.
                string report = lines?.Length == 1 ? value : lines?.Skip(1).FirstOrDefault(line => line.Trim().Length > 0);
                _report.Text = string.IsNullOrWhiteSpace(report) ? "No METAR available" : report.Trim();
            }
        }

        public PRITEDEX.Freedom.Domain.Weather Weather
        {
            get { return _weather; }
            set
            {
                _weather = value;
                if (value != null)
                {
                    _report.Text = value.Raw;
                }
            }
        }
    }
}
