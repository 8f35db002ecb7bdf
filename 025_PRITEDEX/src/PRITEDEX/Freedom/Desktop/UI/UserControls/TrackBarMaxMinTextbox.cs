/*
 * Wraps a vertical two-thumb range bar with a Max text box above it and a Min text box below it.
 * Moving a thumb raises this control's matching event, then RefreshView copies both ranges into
 * the boxes. Typing a whole number pushes it back into the range. Outside the designer the
 * vocabulary service is fetched, and it supplies the Max box text when the upper range equals
 * MaxValue.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PRITEDEX.Freedom.Service;

namespace PRITEDEX.Freedom.Desktop.UI.UserControls
{
    public partial class TrackBarMaxMinTextbox : UserControl
    {
        private readonly VocabularyService _vocabulary;

        /// <summary>
        /// Starts true, so RefreshView does nothing until the constructor confirms run time; in the
        /// designer _vocabulary stays null and is never read.
        /// </summary>
        readonly bool _designMode = true;

        public event EventHandler LowerRangeChanged;
        public event EventHandler UpperRangeChanged;

        public TrackBarMaxMinTextbox()
        {
            InitializeComponent();
            // _designMode is still true here, so this call changes nothing; the Load handler does
            // the first real fill.
            RefreshView();
            DoubleBuffered = true;

            if (System.ComponentModel.LicenseManager.UsageMode != System.ComponentModel.LicenseUsageMode.Designtime)
            {
                _designMode = false;

                _vocabulary = VocabularyService.Instance;
            }
        }

        public int MaxValue
        {
            get { return trackBarMaxMin1.MaxValue; }
            set { trackBarMaxMin1.MaxValue = value; }
        }

        public int MinValue
        {
            get { return trackBarMaxMin1.MinValue; }
            set { trackBarMaxMin1.MinValue = value; }
        }

        public int LowerRange
        {
            get { return trackBarMaxMin1.LowerRange; }
            set { trackBarMaxMin1.LowerRange = value; }
        }

        public int UpperRange
        {
            get { return trackBarMaxMin1.UpperRange; }
            set { trackBarMaxMin1.UpperRange = value; }
        }

        private void RefreshView()
        {
            if (!_designMode)
            {
                _txtMin.Text = trackBarMaxMin1.LowerRange.ToString();
                _txtMax.Text = trackBarMaxMin1.UpperRange.ToString();
                // For example, with MaxValue 10000 and UpperRange 10000, the box shows the
                // vocabulary entry instead of "10000".
                if (trackBarMaxMin1.UpperRange == trackBarMaxMin1.MaxValue)
                {
                    _txtMax.Text = _vocabulary.GetText("TrackBarMaxMin.Infinity");
                }
            }
        }

        private void trackBarMaxMin1_LowerRangeChanged(object sender, EventArgs e)
        {
            // Forwards with the track bar as sender, while typed changes send this control as
            // sender.
            if (LowerRangeChanged != null)
            {
                LowerRangeChanged(sender, e);
            }

            RefreshView();
        }

        private void trackBarMaxMin1_UpperRangeChanged(object sender, EventArgs e)
        {
            if (UpperRangeChanged != null)
            {
                UpperRangeChanged(sender, e);
            }

            RefreshView();
        }

        private void TrackBarMaxMinTextbox_Load(object sender, EventArgs e)
        {
            RefreshView();
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);

            Rectangle rect = ClientRectangle;
            // Shrinks the rectangle by one pixel on each side, so the white border is drawn inside
            // the 1-pixel padding.
            rect.Inflate(-1, -1);
            e.Graphics.DrawRectangle(Pens.White, rect);
        }

        private void TrackBarMaxMinTextbox_Resize(object sender, EventArgs e)
        {
            trackBarMaxMin1.Refresh();
        }

        private void _txtMax_TextChanged(object sender, EventArgs e)
        {
            int val;
            if (int.TryParse(_txtMax.Text, out val))
            {
                UpperRange = val;
                // The range is updated for any number, but the event fires only from three
                // characters on: "50" raises nothing, "500" raises it.
                if (_txtMax.Text.Length >= 3)
                {
                    UpperRangeChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        private void _txtMin_TextChanged(object sender, EventArgs e)
        {
            int val;
            if (int.TryParse(_txtMin.Text, out val))
            {
                LowerRange = val;
                if (_txtMin.Text.Length >= 3)
                {
                    LowerRangeChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

    }
}
