using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PRITEDEX.Freedom.Settings;

namespace Garvelin.Windows.UI.Checklists
{
    /// <summary>
    /// The checklists shipped with the program that the user does not have yet: the ticked ones
    /// are copied to the user's checklists, where the Checklists menu lists them.
    /// </summary>
    public class ChecklistDownloadForm : Form
    {
        private readonly CheckedListBox _available;

        public ChecklistDownloadForm()
        {
            Text = "Download Checklists";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(320, 300);

            _available = new CheckedListBox { Bounds = new Rectangle(10, 10, 300, 246), CheckOnClick = true, IntegralHeight = false };
            string userDirectory = SystemSettings.Current.ChecklistDirectory;
            foreach (var path in Directory.GetFiles(SystemSettings.Current.DefaultChecklistDirectory, "*.checklist", SearchOption.AllDirectories)
                .Where(p => !File.Exists(Path.Combine(userDirectory, Path.GetFileName(p))))
                .OrderBy(Path.GetFileName))
            {
                _available.Items.Add(new ChecklistFile(path));
            }

            var download = new Button { Text = "Download", Bounds = new Rectangle(152, 266, 75, 26) };
            download.Click += (s, e) => Download();
            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(235, 266, 75, 26) };
            close.Click += (s, e) => Close();
            Controls.AddRange(new Control[] { _available, download, close });
            CancelButton = close;
        }

        private void Download()
        {
            string userDirectory = SystemSettings.Current.ChecklistDirectory;
            foreach (var file in _available.CheckedItems.Cast<ChecklistFile>().ToList())
            {
                File.Copy(file.Path, Path.Combine(userDirectory, System.IO.Path.GetFileName(file.Path)), false);
                _available.Items.Remove(file);
            }
        }

        private class ChecklistFile
        {
            public ChecklistFile(string path)
            {
                Path = path;
            }

            public string Path { get; private set; }

            public override string ToString()
            {
                return System.IO.Path.GetFileNameWithoutExtension(Path);
            }
        }
    }
}
