namespace PRITEDEX.Freedom.Desktop.UI
{
    partial class FlightLogsSidebarPanel : global::System.Windows.Forms.UserControl {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private global::System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new global::System.ComponentModel.Container();
            this._sectionControl = new global::Garvelin.Windows.UI.Sidebar.SectionedTableControl();
            this._showFlightLogColumnHeader = new global::System.Windows.Forms.ColumnHeader();
            this._fromFlightLogColumnHeader = new global::System.Windows.Forms.ColumnHeader();
            this._toFlightLogColumnHeader = new global::System.Windows.Forms.ColumnHeader();
            this._dateFlownFlightLogColumnHeader = new global::System.Windows.Forms.ColumnHeader();
            this.flightToolStripMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
            this.exportToGPXToolStripMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
            this.mergeCheckedFlightLogsToolStripMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
            this.deleteFlightLogToolStripMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
            this.SuspendLayout();
// 
            // _showFlightLogColumnHeader
// 
            this._showFlightLogColumnHeader.Text = "Show";
            this._showFlightLogColumnHeader.Width = 20;
// 
            // _fromFlightLogColumnHeader
// 
            this._fromFlightLogColumnHeader.Text = "From";
            this._fromFlightLogColumnHeader.Width = 70;
// 
            // _toFlightLogColumnHeader
// 
            this._toFlightLogColumnHeader.Text = "To";
            this._toFlightLogColumnHeader.Width = 70;
// 
            // _dateFlownFlightLogColumnHeader
// 
            this._dateFlownFlightLogColumnHeader.Text = "Date";
            this._dateFlownFlightLogColumnHeader.Width = 70;
// 
            // _sectionControl
// 
            this._sectionControl.Dock = global::System.Windows.Forms.DockStyle.Top;
            this.Controls.Add(this._sectionControl);
            this.Name = "FlightLogsSidebarPanel";
            this.Size = new global::System.Drawing.Size(255, 250);
            this.ResumeLayout(false);

        }

        #endregion

        private global::Garvelin.Windows.UI.Sidebar.SectionedTableControl _sectionControl;
        private global::System.Windows.Forms.ColumnHeader _showFlightLogColumnHeader;
        private global::System.Windows.Forms.ColumnHeader _fromFlightLogColumnHeader;
        private global::System.Windows.Forms.ColumnHeader _toFlightLogColumnHeader;
        private global::System.Windows.Forms.ColumnHeader _dateFlownFlightLogColumnHeader;
        private global::System.Windows.Forms.ToolStripMenuItem flightToolStripMenuItem;
        private global::System.Windows.Forms.ToolStripMenuItem deleteFlightLogToolStripMenuItem;
        private global::System.Windows.Forms.ToolStripMenuItem exportToGPXToolStripMenuItem;
        private global::System.Windows.Forms.ToolStripMenuItem mergeCheckedFlightLogsToolStripMenuItem;
    }
}
