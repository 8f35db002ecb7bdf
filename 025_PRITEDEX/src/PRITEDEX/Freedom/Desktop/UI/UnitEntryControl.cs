using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using Garvelin.Components.Common;
using Garvelin.Desktop.Controls.Html;
using Garvelin.Desktop.Controls;

namespace PRITEDEX.Freedom.Desktop.UI
{
    
    /// <summary>
    /// Base for entry boxes holding a unit value of type T. The text box shows the value formatted
    /// in Units, and an optional label names the unit.
    /// </summary>
    public abstract class UnitEntryControl<T> : UserControl, IHtmlConvertible where T : struct
    {
        IUnit<T> _unit;
        T _units;


        /// <summary>
        /// The show units property
        /// </summary>
        private bool _showUnits;


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="zeroUnit">The zero unit value</param>
        /// <param name="defaultUnits">The default units</param>
        protected UnitEntryControl(IUnit<T> zeroUnit, T defaultUnits)
        {
            // Must run first, because every following line uses the child controls it creates.
            InitializeComponent();

            BackColor = Color.Transparent;

            // Small hack to force vocab to load first, then call method
            _lblUnits.SuppressAutomaticVocab = true;
            _lblUnits.BackColor = Color.Transparent;
            _lblUnits.Visible = false;
            IsHtmlVisible = true;

            EnabledChanged += OnEnabledChanged;
            // _unit must be set before Units, because the Units setter formats _unit into the text
            // box.
            _unit = zeroUnit;
            Units = defaultUnits;

            // Typing only updates the error flag. ValueChanged is raised once, on leaving, and
            // only while the box is editable.
            _txtValue.Leave += (obj,arg) =>
            {
                if (Enabled & !ReadOnly)
                {
                    UpdateValue();
                    InvokeValueChanged();
                }
            };

            _txtValue.TextChanged += (obj, arg) =>
            {
                
                UpdateValue();
            };
        }



        /// <summary>
        /// Gets or sets the text align.
        /// </summary>
        public HorizontalAlignment TextAlign
        {
            get
            {
                return _txtValue.TextAlign;
            }
            set
            {

                _txtValue.TextAlign = value;
            }
        }

        public bool ReadOnly
        {
            get
        {
            return _txtValue.ReadOnly;
        }
            set
            {
                _txtValue.ReadOnly = value;
            }
        }

        [Browsable(true)]
        [Category("Garvelin")]
        public string FormatString
        {
            get { return _formatString; }
            set
            {
                _formatString = value;
                // Changing the format rewrites the text from the stored value at once.
                OnValueChanged();
            }
        }

        string _formatString = "0.#";

        /// <summary>
        /// Gets or sets a value indicating whether ShowUnits is displayed.
        /// </summary>
        /// <returns>
        /// <c>true</c> if ShowUnits is displayed; otherwise, <c>false</c>.
        /// </returns>
        [Browsable(true)]
        [Category("Garvelin")]
        [DefaultValue(false)]
        public bool ShowUnits
        {
            get
            {
                return _showUnits;
            }
            set
            {
                _showUnits = value;
                _lblUnits.Visible = _showUnits;
                // Resize the text box to account for the units label
                _txtValue.Width = _showUnits ? Width - _lblUnits.Width : Width;
            }
        }


        /// <summary>
        /// Gets or sets the text associated with this control.
        /// </summary>
        /// <returns>The text associated with this control.   </returns>
        public string Text
        {
            get => _txtValue.Text;
            set => _txtValue.Text = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether is HTML visible.
        /// </summary>
        /// <value><c>true</c> if this instance is HTML visible; otherwise, <c>false</c>.</value>
        [Browsable(true)]
        [Category("Garvelin")]
        public bool IsHtmlVisible { get; set; }


        // Gets or sets the limit that this text box will accept for the content entered
        [Browsable(true)]
        [Category("Garvelin")]
        public GarvelinTextBox.GarvelinTextBoxAllowedContent AllowedContent
        {
            get => _txtValue.AllowedContent;
            set
            {
                _txtValue.AllowedContent = value;
                
                // Default to '0' if we only are allowed whole numbers
                if (value == GarvelinTextBox.GarvelinTextBoxAllowedContent.Numeric)
                {
                    FormatString = "0";
                    UpdateValue();
                }
            }
        }

        // Gets or sets a value indicating whether an error has been noted with the entered value
        public bool HasError
        {
            get => _txtValue.HasError;
            set
            {
                _txtValue.HasError = value;


                // Clearing the flag re-runs validation, so the flag follows the text again.
                // Setting it to true is not re-checked.
                if (value == false)
                {
                    UpdateValue();
                }
            }
        }

        //Returns true if there is a valid value entered

        public bool HasValue => !_txtValue.HasError;

        /// <summary>
        /// Gets or sets the unit value of this control.
        /// </summary>
        /// <returns>The current unit value.   </returns>
        protected IUnit<T> Unit
        {
            get
            {
                // While the text is invalid, reads return zero in the current units and the stored
                // value is left alone.
                if (_txtValue.HasError)
                {
                    return _unit.GetValue(0, _units);
                }
                else
                {
                    // Unchanged text keeps the stored value at full precision. A stored 12.34
                    // shown as "12.3" still reads back as 12.34.
                    if (_unit.GetValue(_units).ToString(FormatString) == _txtValue.Text)
                    {
                        return _unit;
                    }
                    else
                    {
                        // Edited text is parsed with the current culture and replaces the stored
                        // value in the current units.
                        _unit = _unit.GetValue(Single.Parse(_txtValue.Text), _units);
                        return _unit;
                    }
                }
            }
            set
            {
                _unit = value;
                OnValueChanged();
            }
        }

        /// <summary>
        /// Gets or sets the units.
        /// </summary>
        /// <returns>The units.</returns>
        [Browsable(true)]
        [Category("Garvelin")]
        public T Units
        {
            get
            {
                return _units;
            }
            set
            {
                // The text is rebuilt from the stored value for the new units, not reparsed.
                _units = value;
                OnUnitsChanged();
            }
        }

        /// <summary>
        /// Sets the text of the textbox and unit label
        /// </summary>
        /// <param name="convertor">The convertor.</param>
        /// <returns></returns>
        public string ToHtml(HtmlConvertor convertor)
        {
            if (!IsHtmlVisible)
            {
                return string.Empty;
            }

            string displayText = ShowUnits ?  string.Format("{0} {1}",_txtValue.Text,_lblUnits.Text) : _txtValue.Text;
            string htmlAlignmentStyle = string.Empty;
            // A new NumberFormatInfo is culture-independent with "." as the decimal point. Numeric
            // text is right-aligned and anything else is centred.
            System.Globalization.NumberFormatInfo provider = new System.Globalization.NumberFormatInfo();
            float result = 0;
            if (Single.TryParse(Text, System.Globalization.NumberStyles.Number,provider,out result ))
            {
                htmlAlignmentStyle = "right";
            }
            else
            {
                htmlAlignmentStyle = "center";
            }
            
            // The label mirrors the control's bounds, and its text is HTML-encoded.
            return string.Format("<label style=\"top:{0}; left:{1}; width:{2}; height:{3}; text-align:{5}; " +
                                    "padding: 0px 2px; \">{4}</label>",
                            Top, Left, Width, Height, convertor.HtmlEncode(displayText), htmlAlignmentStyle);
        }

        /// <summary>
        /// Occurs when value changed.
        /// </summary>
        public event EventHandler ValueChanged;

        private void OnEnabledChanged(object sender, EventArgs e)
        {
            _txtValue.Enabled = Enabled;
        }

        private void UpdateValue()
        {
            float value;
            // Text that parses as NaN counts as an error.
            if (Single.TryParse(_txtValue.Text, out value) && !Single.IsNaN(value))
            {
                _unit.GetValue(Single.Parse(_txtValue.Text), _units);
                _txtValue.HasError = false;
            }
            else
            {
                _txtValue.HasError = true;
            }
        }

        private void InvokeValueChanged()
        {
            if (ValueChanged != null) ValueChanged(this, EventArgs.Empty);
        }

        private void OnValueChanged()
        {
            // Setting the text fires TextChanged, which re-runs validation.
            _txtValue.Text = _unit.GetValue(_units).ToString(FormatString);
        }

        private void OnUnitsChanged()
        {
            // The label text is looked up from the vocabulary for the current unit value.
            _lblUnits.Text = PRITEDEX.Freedom.Service.VocabularyService.Instance.GetEnumText(_units, true);
            OnValueChanged();
        }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        private GarvelinTextBox _txtValue;
        private GarvelinLabel _lblUnits;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            _txtValue = new GarvelinTextBox();
            _lblUnits = new GarvelinLabel();
            SuspendLayout();
            // 
            // _txtValue
            // 
            _txtValue.AllowedCharactersRegex = null;
            _txtValue.AllowedContent = GarvelinTextBox.GarvelinTextBoxAllowedContent.NumericDecimal;
            _txtValue.BackColor = Color.White;
            _txtValue.Dock = DockStyle.Fill;
            _txtValue.FontOverride = false;
            _txtValue.HasError = false;
            _txtValue.IsHtmlVisible = true;
            _txtValue.Location = new Point(0, 0);
            _txtValue.Margin = new Padding(0);
            _txtValue.Name = "_txtValue";
            _txtValue.Size = new Size(59, 20);
            _txtValue.TabIndex = 0;
            _txtValue.Text = "000.0";
            _txtValue.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // 
            // _lblUnits
            // 
            _lblUnits.BackColor = Color.Transparent;
            _lblUnits.Dock = DockStyle.Right;
            _lblUnits.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            _lblUnits.ForeColor = SystemColors.WindowText;
            _lblUnits.Location = new Point(59, 0);
            _lblUnits.Margin = new Padding(0);
            _lblUnits.Name = "_lblUnits";
            _lblUnits.Padding = new Padding(0, 3, 0, 0);
            _lblUnits.Size = new Size(40, 20);
            _lblUnits.TabIndex = 1;
            _lblUnits.Text = "Kts";
            // 
            // UnitEntryControl
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(_txtValue);
            Controls.Add(_lblUnits);
            Margin = new Padding(0);
            MaximumSize = new Size(1024, 20);
            MinimumSize = new Size(34, 20);
            Name = "UnitEntryControl";
            Size = new Size(99, 20);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
