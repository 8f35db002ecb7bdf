/*
 * A tab page that hosts one route-planner control shared by all its instances, adds open, save and
 * print actions to the main form's File menu and toolstrip, and syncs the planner with the active
 * route. On activation it removes contiguous duplicate waypoints from the active route, then
 * either builds a new plan, merges the route into the loaded plan, or keeps the plan unchanged. On
 * deactivation it refreshes leg statistics. A private helper turns a route overview bitmap into a
 * framed, shadowed image with a title.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Garvelin.Components.Common;
using Garvelin.RoutePlan;
using PRITEDEX.Freedom.Drawing;
using PRITEDEX.Freedom.Service;
using PRITEDEX.Freedom.RoutePlanning;

namespace PRITEDEX.Freedom.Desktop.UI
{
    public class RoutePlannerTab : GarvelinTabPage
    {
        /// <summary>
        /// Backing field for the shared control, created lazily by the getter below on first
        /// access, so every tab instance adds the same control.
        /// </summary>
        private static RoutePlannerControl s_sharedRoutePlannerControl;
        private static RoutePlannerControl SharedRoutePlannerControl { get { if (s_sharedRoutePlannerControl == null) { s_sharedRoutePlannerControl = new RoutePlannerControl(); } return s_sharedRoutePlannerControl; } }
        private readonly MenuAction[] _toolStripActions;
        private readonly MapTab _mapTab;

        public RoutePlannerTab(MapTab mapTab)
        {
            this.SuspendLayout();

            // Reading the static property here creates the shared control if needed, so it is
            // docked before it is added.
            RoutePlannerControl.Dock = DockStyle.Fill;
            Controls.Add(SharedRoutePlannerControl);
            // A relative path, so it resolves against the process's current working directory.
            this.Icon = Image.FromFile("Images/Icons/plogtab.png");
            this.Name = "RoutePlannerTab";
            this.ResumeLayout(false);
            _mapTab = mapTab;

            MenuAction openRouteAction = new MenuAction("openRoutePlan", (_, __) =>
            {
                OpenRoutePlanForm form = new OpenRoutePlanForm();
                if (form.ShowDialog() == DialogResult.OK)
                {
                    RoutePlannerControl.OpenRoutePlan(form.SelectedRoutePlanPath);
                }
            }, Keys.O | Keys.Control, MenuAction.Flags.None);
            MenuAction saveAction = new MenuAction("saveRoutePlan", (sender, args) =>
            {
                RoutePlannerControl.SaveRoutePlan();
            }, Keys.S | Keys.Control, MenuAction.Flags.None);
            MenuAction printAction = new MenuAction("printRoutePlan", (sender, args) =>
            {
                RoutePlannerControl.Print();
            }, Keys.None, MenuAction.Flags.None);

            // Each action goes directly before Exit, so the call order here is the order the items
            // appear in the File menu.
            GarvelinMainForm.Instance.MenuItems.File.InsertBefore(openRouteAction, GarvelinMainForm.Instance.MenuItems.Exit);
            GarvelinMainForm.Instance.MenuItems.File.InsertBefore(saveAction, GarvelinMainForm.Instance.MenuItems.Exit);
            GarvelinMainForm.Instance.MenuItems.File.InsertBefore(printAction, GarvelinMainForm.Instance.MenuItems.Exit);
            GarvelinMainForm.Instance.MenuItems.File.InsertBefore(null, GarvelinMainForm.Instance.MenuItems.Exit);

            _toolStripActions = new[]
            {
                openRouteAction,
                saveAction,
                printAction
            };
        }

        protected override MenuAction[] ToolStripActions
        {
            get { return _toolStripActions; }
        }

        public static RoutePlannerControl RoutePlannerControl { get {
            return SharedRoutePlannerControl;
        }}

        internal override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            Route activeRoute = RouteManager.Instance.ActiveRoute;
            
            if (activeRoute != null)
            {
                activeRoute.EliminateDuplicateContiguousWaypoints();
                RoutePlan plan;
                // With no plan loaded, or a plan that has no route, a fresh plan is built from the
                // active route.
                if (SharedRoutePlannerControl.RoutePlan == null || SharedRoutePlannerControl.RoutePlan.Route == null)
                {
                    plan = RoutePlanManager.RoutePlanFromRoute(activeRoute);
                }
                else if (!SharedRoutePlannerControl.RoutePlan.Route.EqualsRoute(activeRoute))
                {
                    // The prompt appears only when the loaded plan has legs. Answering Yes
                    // replaces the plan. Answering No, or having no legs, merges the active route
                    // into the existing plan.
                    if (SharedRoutePlannerControl.RoutePlan.Legs.Count > 0 && MessageBox.Show(VocabularyService.Instance.GetText("RoutePlanTab.OverwriteRouteBriefingMessageBoxText"), VocabularyService.Instance.GetText("RoutePlanTab.OverwriteRouteBriefingMessageBoxTitle"), MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        plan = RoutePlanManager.RoutePlanFromRoute(activeRoute);
                    }
                    else
                    {
                        plan = RoutePlanManager.MergeRoute(SharedRoutePlannerControl.RoutePlan, activeRoute);
                    }
                }
                else
                {
                    // The loaded plan already matches the active route, so it is left as is and
                    // not reopened.
                    return;
                }
                RoutePlannerControl.OpenRoutePlan(plan);
            }
        }

        internal override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);
            // Leg statistics are recalculated whenever the user leaves the tab.
            SharedRoutePlannerControl.UpdateLegStats();
        }

        private static Bitmap ProcessRouteOverviewBitmap(Bitmap bitmap, string title)
        {
            // Finds the content bounds against a white background so the crop drops the
            // surrounding margin.
            Rectangle edges = BitmapProcessing.FindEdges(bitmap, Color.White, 2);
            using (Bitmap croppedBitmap = BitmapProcessing.Crop(bitmap, edges))
            {
                using (SolidBrush brush = new SolidBrush(Color.FromArgb(192, 64, 64, 96)))
                {
                    BitmapProcessing.FrameImage(croppedBitmap, 35, brush);
                }
                BitmapProcessing.DrawOutlineAroundBitmap(croppedBitmap, Color.FromArgb(16, 16, 32), 2F);
                // This returns a new bitmap. The cropped one is disposed when the using block
                // ends, and the caller owns the returned bitmap.
                Bitmap finalBitmap = BitmapProcessing.DropShadowBitmap(croppedBitmap, 10, 10);
                using (Graphics graphics = Graphics.FromImage(finalBitmap))
                {
                    using (Font font = new Font(FontFamily.GenericSansSerif, 18F, FontStyle.Bold))
                    {
                        SizeF titleSize = graphics.MeasureString(title, font);
                        using (SolidBrush brush = new SolidBrush(Color.FromArgb(140, 128, 128, 140)))
                        {
                            // Pads the title by 10 px on each side. For example, a 400 px wide
                            // crop and a 100 px title give x = 200 − 50 − 10 = 140 and width 120,
                            // with the box top 10 px above 80% of the crop height.
                            graphics.FillRectangle(brush, croppedBitmap.Width / 2F - titleSize.Width / 2F - 10F, croppedBitmap.Height * 0.8F - 10F, titleSize.Width + 20F, titleSize.Height + 20F);
                        }
                        graphics.DrawString(title, font, Brushes.Black, croppedBitmap.Width / 2F - titleSize.Width / 2F, croppedBitmap.Height * 0.8F);
                        // Returning inside the using blocks disposes the graphics and font but
                        // leaves the returned bitmap open.
                        return finalBitmap;
                    }
                }
            }
        }
    }
}
