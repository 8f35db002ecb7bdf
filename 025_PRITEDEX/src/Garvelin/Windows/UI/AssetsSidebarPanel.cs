/*
 * A sidebar control that lists assets from an operation-assets model, lets the user filter them by
 * a search box, and opens property or alias dialogs from a right-click menu. Loading the control,
 * or expanding its host outlook panel, calls Populate, which asks the model to refresh. The model
 * then raises PropertyChanged for Assets, and the list box is rebuilt on the UI thread. Selection,
 * filter and alias changes flow back into the model, so the model is the shared state between the
 * list, the search box and the dialogs.
 */
using PRITEDEX.Freedom.Desktop.UI.UserControls;
using Garvelin.Common;
using OBBETIX.Standard.RESTServices;
using OBBETIX.Standard.RESTServices.DataTransferObjects;
using System;
using System.Drawing;
using System.Windows.Forms;
using Garvelin.Windows.UI.Notifications;
using System.ComponentModel;
using System.Threading.Tasks;
using Garvelin.Windows.UI.Utilities;
using Garvelin.Windows.UI.Assets;

namespace Garvelin.Windows.UI
{
    public class AssetsSidebarPanel : UserControl
    {
        /// <summary>
        /// Kept in txtSearch.Tag to tell whether the box is showing the grey placeholder (Default)
        /// or real user input (Active).
        /// </summary>
        private enum TxtSearchState
        {
            Default,
            Active
        }

        /// <summary>
        /// These indexes are both the insert positions in the context menu and the values matched
        /// against MenuItem.Index in the click handler, so the two must stay in step.
        /// </summary>
        private const int ASSET_CONTEXTMENU_PROPERTIES_INDEX = 0;
        private const int ASSET_CONTEXTMENU_CHANGEALIAS_INDEX = 1;
        private const int MARGIN = 5;
        private const string SEARCH_PLACEHOLDER = "Search Assets";
        private readonly IOperationAssetsModel _assetsModel;
        private readonly Image _connectionStatusUnknownImage;

        private ContextMenu _assetContextMenu;
        private OutlookPanel _outlookPanel;

        /// <summary>
        /// Last query applied as a filter, so that a debounced search matching it is skipped; null
        /// means no filter has been applied since the last cancel.
        /// </summary>
        private string _previousSearchQuery;

        private IContainer components;
        private Panel pnlSearch;
        private Button btnCancelSearch;
        private TextBox txtSearch;
        private ListBox lbxAssets;
        private PictureBox pbxSearchIcon;

        public OutlookPanel OutlookPanel
        {
            get
            {
                return _outlookPanel;
            }
            set
            {
                SetOutlookPanel(value);
            }
        }

        /// <summary>
        /// The status image is created before any drawing can happen. InitializeComponent must run
        /// before ResetSearchPanel, which touches txtSearch and btnCancelSearch.
        /// </summary>
        public AssetsSidebarPanel(IOperationAssetsModel assetsModel)
        {
            _connectionStatusUnknownImage = ConnectionStatusImageFactory.CreateUnknownStatusImage();

            InitializeComponent();

            _assetContextMenu = new ContextMenu();
            PopulateAssetContextMenu(_assetContextMenu);

            _assetsModel = assetsModel;
            _assetsModel.PropertyChanged += AssetsModel_PropertyChanged;
            _assetsModel.Notification += AssetsModel_Notification;
            
            ResetSearchPanel();
        }

        /// <summary>
        /// Reads OutlookPanel without a null check, so the host must assign it before Load fires. A
        /// collapsed panel is skipped until it is expanded again.
        /// </summary>
        public void Populate()
        {
            if (OutlookPanel.IsCollapsed)
            {
                return;
            }

            const int ASSET_PANEL_HEIGHT = 300;
            // Keeps the current minimum width and makes room for 300 pixels of content plus the
            // header, then snaps the panel to that height.
            OutlookPanel.MinimumSize = new Size(OutlookPanel.MinimumSize.Width, ASSET_PANEL_HEIGHT + OutlookPanel.HeaderHeight);
            OutlookPanel.Height = OutlookPanel.MinimumSize.Height;

            _assetsModel.RefreshAssets();
        }

        private void AssetsSidebarPanel_Load(object sender, EventArgs e)
        {
            Populate();
        }

        private void SetOutlookPanel(OutlookPanel outlookPanel)
        {
            if (_outlookPanel != null)
            {
                _outlookPanel.Expanded -= OutlookPanel_Expanded;
            }

            _outlookPanel = outlookPanel;
            if (_outlookPanel != null)
            {
                _outlookPanel.Expanded += OutlookPanel_Expanded;
            }
        }

        /// <summary>
        /// The bool payload is true on expand; collapse events are ignored.
        /// </summary>
        private void OutlookPanel_Expanded(object sender, EventArgs<bool> e)
        {
            if (!e.Value)
            {
                return;
            }

            Populate();
        }

        private void AssetsModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only an Assets change rebuilds the list. A SelectedAsset change is already reflected
            // by the list box that set it.
            if (e.PropertyName.Equals(nameof(IOperationAssetsModel.Assets)))
            {
                UpdateAssetList();
                return;
            }

            if (e.PropertyName.Equals(nameof(IOperationAssetsModel.SelectedAsset)))
            {
                // Nothing to do.
                return;
            }
        }

        private void AssetsModel_Notification(object sender, string e)
        {
            NotificationManager.Instance.AddNotification(new Notification("Operation Assets", e, System.DateTime.Now));
        }

        /// <summary>
        /// The list uses OwnerDrawVariable, so each row's height comes from here. For example, text
        /// measuring 13 pixels high gives 13 + 2 * 5 = 23.
        /// </summary>
        private void LbxAssets_MeasureItem(object sender, MeasureItemEventArgs e)
        {
            if (e.Index < 0 || !(lbxAssets.Items[e.Index] is Asset asset))
            {
                return;
            }

            SizeF assetStringSize = e.Graphics.MeasureString(asset.DisplayName, this.Font);
            e.ItemHeight = (int)assetStringSize.Height + (MARGIN * 2);
            e.ItemWidth = lbxAssets.Width;
        }

        private void LbxAssets_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index < 0 || !(lbxAssets.Items[e.Index] is Asset asset))
            {
                return;
            }

            e.DrawBackground();

            // The unknown-status icon is drawn at the row's top-left inset. The text is then
            // shifted right by the icon's width so the two do not overlap.
            e.Graphics.DrawImage(_connectionStatusUnknownImage, new Point(e.Bounds.Left + MARGIN, e.Bounds.Top + MARGIN));

            Brush textBrush = (e.State & DrawItemState.Selected) == DrawItemState.Selected ? SystemBrushes.HighlightText : SystemBrushes.ControlText;
            e.Graphics.DrawString(asset.DisplayName, this.Font, textBrush, e.Bounds.Left + MARGIN + _connectionStatusUnknownImage.Width, e.Bounds.Top + MARGIN);

            e.DrawFocusRectangle();
        }

        private void LbxAssets_SelectedIndexChanged(object sender, EventArgs args)
        {
            if (!(lbxAssets.SelectedItem is Asset selectedAsset))
            {
                return;
            }

            _assetsModel.SelectedAsset = selectedAsset;
        }

        private void UpdateAssetList()
        {
            // Invoke marshals the rebuild onto the list box's thread, since the model's
            // PropertyChanged may be raised from another thread.
            lbxAssets.Invoke(new MethodInvoker(() =>
            {
                int selectedIndex = lbxAssets.SelectedIndex;

                lbxAssets.BeginUpdate();

                lbxAssets.Items.Clear();

                foreach (Asset asset in _assetsModel.Assets)
                {
                    lbxAssets.Items.Add(asset);
                }

                lbxAssets.EndUpdate();

                // Restores the old index, clamped to the new list. If item 5 was selected and only
                // 3 items remain, item 2 is selected. An old index of -1 or an empty list leaves
                // nothing selected.
                lbxAssets.SelectedIndex = Math.Min(selectedIndex, lbxAssets.Items.Count - 1);
            }));
        }

        private void PnlSearch_Click(object sender, EventArgs e)
        {
            txtSearch.Focus();
        }

        /// <summary>
        /// Debounces typing. Each keystroke captures the text and waits one second. Only the
        /// handler whose captured text still matches the box, and differs from the last applied
        /// query, sets the filter. The await resumes on the UI thread, so the control reads after
        /// it are on the right thread.
        /// </summary>
        private async void TxtSearch_TextChanged(object sender, EventArgs e)
        {
            string searchQuery = txtSearch.Text;

            btnCancelSearch.Visible = !string.IsNullOrEmpty(txtSearch.Text);

            // Wait for a second to let the user stop typing
            await Task.Run(() => Task.Delay(TimeSpan.FromSeconds(1)));

            if (searchQuery != txtSearch.Text || searchQuery == _previousSearchQuery)
            {
                return;
            }

            _previousSearchQuery = searchQuery;

            // The match is a case-insensitive substring test on DisplayName. An empty query
            // therefore matches every asset.
            _assetsModel.AssetFilter = asset => asset.DisplayName.ToLower().Contains(searchQuery.ToLower());
        }

        private void TxtSearch_Enter(object sender, EventArgs e)
        {
            // When the Tag holds no state, nothing changes. Clearing the placeholder here raises
            // TextChanged with an empty string, which applies a match-all filter once the delay
            // passes.
            if (!Enum.TryParse(txtSearch.Tag?.ToString(), out TxtSearchState state))
            {
                return;
            }

            if (state == TxtSearchState.Default)
            {
                txtSearch.ForeColor = SystemColors.ControlText;
                txtSearch.Text = string.Empty;
                txtSearch.Tag = TxtSearchState.Active;
            }
        }

        private void TxtSearch_Leave(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(txtSearch.Text))
            {
                ResetSearchPanel();
            }
        }

        /// <summary>
        /// Clearing _previousSearchQuery lets the same query be applied again after a cancel. The
        /// list is focused before the reset so the search box loses focus and shows its
        /// placeholder.
        /// </summary>
        private void BtnCancelSearch_Click(object sender, EventArgs e)
        {
            _assetsModel.AssetFilter = null;
            _previousSearchQuery = null;

            lbxAssets.Focus();
            ResetSearchPanel();
        }

        /// <summary>
        /// TextChanged is detached while the placeholder is written, so the placeholder text never
        /// becomes a filter. It is reattached afterwards so later typing is seen.
        /// </summary>
        private void ResetSearchPanel()
        {
            txtSearch.TextChanged -= TxtSearch_TextChanged;
            txtSearch.Tag = TxtSearchState.Default;
            txtSearch.Text = SEARCH_PLACEHOLDER;
            txtSearch.ForeColor = Color.LightGray;
            btnCancelSearch.Visible = false;
            txtSearch.TextChanged += TxtSearch_TextChanged;
        }

        private void PopulateAssetContextMenu(ContextMenu contextMenu)
        {
            contextMenu.MenuItems.Add(ASSET_CONTEXTMENU_PROPERTIES_INDEX, new MenuItem("Properties...", OnAssetContextMenuItem_Click));
            contextMenu.MenuItems.Add(ASSET_CONTEXTMENU_CHANGEALIAS_INDEX, new MenuItem("Change Alias", OnAssetContextMenuItem_Click));
        }

        /// <summary>
        /// The target asset comes from the menu's Tag, set by LbxAssets_MouseUp just before the
        /// menu is shown. Without an asset there, the click does nothing.
        /// </summary>
        private void OnAssetContextMenuItem_Click(object sender, EventArgs args)
        {
            if (!(_assetContextMenu.Tag is Asset asset))
            {
                return;
            }

            if (sender is MenuItem item)
            {
                switch (item.Index)
                {
                    case ASSET_CONTEXTMENU_PROPERTIES_INDEX:
                        using (AssetPropertiesForm propertiesForm = new AssetPropertiesForm(asset))
                        {
                            propertiesForm.ShowDialog();
                        }
                        break;
                    case ASSET_CONTEXTMENU_CHANGEALIAS_INDEX:
                        using (AssetAliasEditorForm editorForm = new AssetAliasEditorForm(asset))
                        {
                            editorForm.ShowDialog();

                            // The alias is sent to the model only when the dialog is confirmed
                            // with OK.
                            if (editorForm.DialogResult == DialogResult.OK)
                            {
                                _assetsModel.UpdateAssetAlias(asset, editorForm.Result);
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        private void LbxAssets_MouseUp(object sender, MouseEventArgs e)
        {
            if (!e.Button.Equals(MouseButtons.Right))
            {
                return;
            }

            // IndexFromPoint returns -1 below the last row, and no menu appears there. The menu
            // targets the row under the cursor, which need not be the selected row.
            int hoverIndex = lbxAssets.IndexFromPoint(e.Location);
            if (hoverIndex != -1)
            {
                _assetContextMenu.Tag = lbxAssets.Items[hoverIndex];
                _assetContextMenu.Show(lbxAssets, e.Location);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// OwnerDrawVariable routes list rendering through MeasureItem and DrawItem. The Load event
        /// is what triggers the first Populate.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlSearch = new System.Windows.Forms.Panel();
            this.pbxSearchIcon = new System.Windows.Forms.PictureBox();
            this.btnCancelSearch = new System.Windows.Forms.Button();
            this.txtSearch = new System.Windows.Forms.TextBox();
            this.lbxAssets = new System.Windows.Forms.ListBox();
            this.pnlSearch.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbxSearchIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlSearch
            // 
            this.pnlSearch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlSearch.BackColor = System.Drawing.SystemColors.Window;
            this.pnlSearch.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlSearch.Controls.Add(this.pbxSearchIcon);
            this.pnlSearch.Controls.Add(this.btnCancelSearch);
            this.pnlSearch.Controls.Add(this.txtSearch);
            this.pnlSearch.Location = new System.Drawing.Point(3, 3);
            this.pnlSearch.Margin = new System.Windows.Forms.Padding(0);
            this.pnlSearch.Name = "pnlSearch";
            this.pnlSearch.Size = new System.Drawing.Size(225, 20);
            this.pnlSearch.TabIndex = 11;
            this.pnlSearch.Click += new System.EventHandler(this.PnlSearch_Click);
            // 
            // pbxSearchIcon
            // 
            this.pbxSearchIcon.Image = global::Garvelin.Windows.UI.Properties.Resources.Search;
            this.pbxSearchIcon.Location = new System.Drawing.Point(1, 1);
            this.pbxSearchIcon.Name = "pbxSearchIcon";
            this.pbxSearchIcon.Size = new System.Drawing.Size(16, 16);
            this.pbxSearchIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbxSearchIcon.TabIndex = 10;
            this.pbxSearchIcon.TabStop = false;
            // 
            // btnCancelSearch
            // 
            this.btnCancelSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancelSearch.BackgroundImage = global::Garvelin.Windows.UI.Properties.Resources.cancel;
            this.btnCancelSearch.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnCancelSearch.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.btnCancelSearch.FlatAppearance.BorderSize = 3;
            this.btnCancelSearch.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCancelSearch.Location = new System.Drawing.Point(202, -1);
            this.btnCancelSearch.Margin = new System.Windows.Forms.Padding(0);
            this.btnCancelSearch.Name = "btnCancelSearch";
            this.btnCancelSearch.Size = new System.Drawing.Size(20, 20);
            this.btnCancelSearch.TabIndex = 9;
            this.btnCancelSearch.UseVisualStyleBackColor = true;
            this.btnCancelSearch.Visible = false;
            this.btnCancelSearch.Click += new System.EventHandler(this.BtnCancelSearch_Click);
            // 
            // txtSearch
            // 
            this.txtSearch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSearch.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtSearch.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.txtSearch.Location = new System.Drawing.Point(22, 3);
            this.txtSearch.Name = "txtSearch";
            this.txtSearch.Size = new System.Drawing.Size(177, 13);
            this.txtSearch.TabIndex = 3;
            this.txtSearch.Text = "Search";
            this.txtSearch.TextChanged += new System.EventHandler(this.TxtSearch_TextChanged);
            this.txtSearch.Enter += new System.EventHandler(this.TxtSearch_Enter);
            this.txtSearch.Leave += new System.EventHandler(this.TxtSearch_Leave);
            // 
            // lbxAssets
            // 
            this.lbxAssets.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lbxAssets.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbxAssets.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.lbxAssets.FormattingEnabled = true;
            this.lbxAssets.Location = new System.Drawing.Point(3, 26);
            this.lbxAssets.Name = "lbxAssets";
            this.lbxAssets.Size = new System.Drawing.Size(225, 245);
            this.lbxAssets.TabIndex = 12;
            this.lbxAssets.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.LbxAssets_DrawItem);
            this.lbxAssets.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.LbxAssets_MeasureItem);
            this.lbxAssets.SelectedIndexChanged += new System.EventHandler(this.LbxAssets_SelectedIndexChanged);
            this.lbxAssets.MouseUp += new System.Windows.Forms.MouseEventHandler(this.LbxAssets_MouseUp);
            // 
            // AssetsSidebarPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lbxAssets);
            this.Controls.Add(this.pnlSearch);
            this.MinimumSize = new System.Drawing.Size(220, 270);
            this.Name = "AssetsSidebarPanel";
            this.Size = new System.Drawing.Size(231, 274);
            this.Load += new System.EventHandler(this.AssetsSidebarPanel_Load);
            this.pnlSearch.ResumeLayout(false);
            this.pnlSearch.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbxSearchIcon)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
