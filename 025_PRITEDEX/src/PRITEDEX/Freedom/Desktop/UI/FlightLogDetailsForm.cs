/*
 * A fixed modal dialog titled with the log's name, showing the flight log service's details text
 * in a read-only box and a Close button.
 */
using System.Drawing;
using System.Windows.Forms;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Presentation;
using PRITEDEX.Freedom.Service;

namespace PRITEDEX.Freedom.Desktop.UI
{
    /// <summary>
    /// The details of one flight log (take-off, landing and minutes flown), as the flight log
    /// service writes them.
    /// </summary>
    public class FlightLogDetailsForm : Form
    {
        public FlightLogDetailsForm(FlightLogPresenter flightLogPresenter, FlightLog flightLog)
        {
            Text = flightLog.Name;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(360, 240);

            // The text box is 186 points high and scrolls vertically, so long details stay
            // readable in the fixed 360 by 240 window.
            var details = new TextBox
            {
                Multiline = true,
                ReadOnly = true,
                ScrollBars = ScrollBars.Vertical,
                Bounds = new Rectangle(10, 10, 340, 186),
                Text = FlightLogService.GetFlightLogDetails(flightLog)
            };
            // Its DialogResult closes the modal dialog without a click handler, and CancelButton
            // lets Escape close it the same way.
            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(275, 204, 75, 26) };
            Controls.Add(details);
            Controls.Add(close);
            CancelButton = close;
        }
    }
}
