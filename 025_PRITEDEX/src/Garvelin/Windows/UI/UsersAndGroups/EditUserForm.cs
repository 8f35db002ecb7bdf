using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Garvelin.Common;
using Garvelin.Components.ThunderCloud.Client;
using Garvelin.Components.ThunderCloud.Client.Extensions;

namespace Garvelin.Windows.UI.UsersAndGroups
{
    /// <summary>
    /// Edits a supergroup member's properties: the class the user belongs to and whether the user
    /// is a superuser. Save sends them to ThunderCloud and closes with OK once it has taken them.
    /// </summary>
    public class EditUserForm : Form
    {
        private readonly GroupMember _member;
        private readonly ComboBox _classes;
        private readonly CheckBox _superuser;
        private readonly Button _save;

        public EditUserForm(Supergroup supergroup, GroupMember member)
        {
            _member = member;

            Text = member.GetAliasOrUsername();
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 130);

            var classLabel = new Label { Text = "Class", Bounds = new Rectangle(10, 14, 60, 20) };
            _classes = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Name", Bounds = new Rectangle(75, 10, 215, 21) };
            foreach (var supergroupClass in supergroup.Classes ?? Enumerable.Empty<SupergroupClass>().ToList())
            {
                _classes.Items.Add(supergroupClass);
                if (supergroupClass.Id == member.ClassId)
                {
                    _classes.SelectedItem = supergroupClass;
                }
            }

            _superuser = new CheckBox { Text = "Superuser", Checked = member.Superuser, Bounds = new Rectangle(75, 42, 150, 20) };
            _save = new Button { Text = "Save", Bounds = new Rectangle(130, 92, 75, 26) };
            _save.Click += (s, e) => Save();
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(215, 92, 75, 26) };
            Controls.AddRange(new Control[] { classLabel, _classes, _superuser, _save, cancel });
            CancelButton = cancel;
        }

        private void Save()
        {
            var supergroupClass = _classes.SelectedItem as SupergroupClass;
            int classId = supergroupClass != null ? supergroupClass.Id : _member.ClassId;
            bool superuser = _superuser.Checked;
            _save.Enabled = false;

            UIContext.Actx.GetService<IThunderCloudService>().SetMemberPropertiesAsync(_member.Id, superuser, classId, response =>
            {
                BeginInvoke((MethodInvoker)delegate
                {
                    _save.Enabled = true;
                    if (response != null && string.IsNullOrEmpty(response.Error))
                    {
                        _member.ClassId = classId;
                        _member.Superuser = superuser;
                        DialogResult = DialogResult.OK;
                    }
                    else
                    {
                        MessageBox.Show(this, response?.Error ?? "No answer from the server.", "Edit User");
                    }
                });
            });
        }
    }
}
