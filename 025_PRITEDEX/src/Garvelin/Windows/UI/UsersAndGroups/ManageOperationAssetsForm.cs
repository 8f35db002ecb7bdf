using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using Garvelin.Components.ThunderCloud.Client;

namespace Garvelin.Windows.UI.UsersAndGroups
{
    /// <summary>
    /// Chooses which of the organisation's assets belong to an operation: every asset is listed,
    /// those in the operation ticked. Save adds the newly ticked ones to the operation and removes
    /// the unticked ones, and closes with OK.
    /// </summary>
    public class ManageOperationAssetsForm : Form
    {
        private readonly SupergroupMission _mission;
        private readonly ITalnotixAssetManager _assetManager;
        private readonly ITalnotixSettingsManager _settingsManager;
        private readonly CheckedListBox _assets;
        private readonly Button _save;
        private HashSet<string> _inOperation = new HashSet<string>();

        public ManageOperationAssetsForm(SupergroupMission mission)
        {
            _mission = mission;
            _assetManager = UIContext.Actx.GetAssetManager();
            _settingsManager = UIContext.Actx.GetSettingsManager();

            Text = "Operation Assets: " + mission.Name;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(320, 380);

            _assets = new CheckedListBox { Bounds = new Rectangle(10, 10, 300, 320), CheckOnClick = true, DisplayMember = "DisplayName" };
            _save = new Button { Text = "Save", Bounds = new Rectangle(150, 342, 75, 26), Enabled = false };
            _save.Click += async (s, e) => await SaveAsync();
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(235, 342, 75, 26) };
            Controls.AddRange(new Control[] { _assets, _save, cancel });
            CancelButton = cancel;
        }

        private string OperationId
        {
            get { return _mission.Id.ToString(); }
        }

        protected override async void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            string organisationId = _settingsManager.OrganisationId.ToString();
            List<AssetInfoV2> all = null, inOperation = null;
            await Task.Run(() =>
            {
                all = _assetManager.GetAssetList(organisationId) ?? new List<AssetInfoV2>();
                inOperation = _assetManager.GetAssetList(organisationId, null, OperationId) ?? new List<AssetInfoV2>();
            });

            _inOperation = new HashSet<string>(inOperation.Select(a => a.Id));
            foreach (var asset in all.OrderBy(a => a.DisplayName))
            {
                _assets.Items.Add(asset, _inOperation.Contains(asset.Id));
            }
            _save.Enabled = true;
        }

        private async Task SaveAsync()
        {
            var ticked = new HashSet<string>(_assets.CheckedItems.Cast<AssetInfoV2>().Select(a => a.Id));
            IList<Guid> toAdd = ticked.Except(_inOperation).Select(Guid.Parse).ToList();
            IList<Guid> toRemove = _inOperation.Except(ticked).Select(Guid.Parse).ToList();
            int userId = Core.SettingsManager.ThunderCloudUserId;

            _save.Enabled = false;
            bool done = await Task.Run(() =>
                (toAdd.Count == 0 || _assetManager.AddOperationAssets(userId, OperationId, toAdd)) &&
                (toRemove.Count == 0 || _assetManager.RemoveOperationAssets(userId, OperationId, toRemove)));
            _save.Enabled = true;

            if (done)
            {
                DialogResult = DialogResult.OK;
            }
            else
            {
                MessageBox.Show(this, "The operation's assets could not be changed.", Text);
            }
        }
    }
}
