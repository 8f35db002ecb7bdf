/*
 * Builds the map screen's commands as MenuAction objects and hooks them into the menus of the main
 * form's single instance. The constructor creates each action with a lambda that works on the map
 * tab, the route manager or the settings, then adds it to a menu. File items go just above Exit,
 * most Tools items go above the ThunderCloud account entry, other items go at the end, and a null
 * adds a separator. Toggle actions take their start State from settings after they are created.
 * Opening handlers rebuild or refresh menu content each time a menu opens: checklists and journey
 * logs are read from disk, and the sync toggles and the Iridium entry follow the current settings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Garvelin.Charts;
using Garvelin.Charts.Management;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Components.ThunderCloud.Client;
using Garvelin.Core;
using Garvelin.iOS.Core;
using Garvelin.IO.Serialisation;
using Garvelin.JourneyLog;
using Garvelin.RoutePlan;
using Garvelin.Windows.UI.MapAnnotations;
using Garvelin.Windows.UI.PointsOfInterest;
using Garvelin.Windows.UI.MissionLogging;
using PRITEDEX.Freedom.Settings;
using PRITEDEX.Freedom.Domain;
using Garvelin.Checklists;
using Garvelin.Windows.UI.Properties;
using PRITEDEX.Freedom.DataAccess.Obstructions;
using Garvelin.Vector;
using Garvelin.Vector.Internal;
using PRITEDEX.Freedom.Desktop.UI;
using PRITEDEX.Freedom.Presentation;
using Garvelin.Components.Analytics;
using Garvelin.Components.Authentication;
using Garvelin.Components.Notams;
using Garvelin.Desktop;
using Garvelin.Desktop.Controls;
using Garvelin.Weather;
using Microsoft.Web.WebView2.Core;
using Exception = System.Exception;
using Object = System.Object;
using String = System.String;
using Type = System.Type;
using Garvelin.ThunderCloud;
using Garvelin.Components.Tasking;
using Garvelin.ThunderCloud.LiveComms;
using Garvelin.Windows.UI.Checklists;
using Garvelin.Windows.UI.Orbat;
using Garvelin.Windows.UI.Obstructions;
using Garvelin.Windows.UI.RoutePlanner;


namespace Garvelin.Windows.UI
{
    /// <summary>
    /// Exposes every action as a public readonly field so other code can read or change its State.
    /// Actions built only in some modes (UseRoadRouting, ShowRouteProfile, ToggleDatabar,
    /// ToggleMapNavbar) leave their field null when the mode check fails, so readers must check for
    /// null.
    /// </summary>
    public class MapTabMenuItems
    {
        public readonly MenuAction NewRoute, NewRouteFromAtoB,AddCoordinates, OpenRoute, SaveRoute, SaveRouteAs, ShareRoute, 
            ImportFromGpx, ExportToGpx, PrintMap, PrintRoute, SendRouteToGoogleEarth, ShowRouteProfile, 
            ZoomIn, ZoomOut, ZoomToRoute, ChangeMapSeries, LockToGPS, UseRoadRouting, ToggleMapNavbar, 
            ToggleSidebar, ToggleDatabar, EditUDW, RouteToRocketRoute, ShowHttpNews, ShowOrbatDisplayProperties, 
            OrbatAwesMode, OrbatRgbColours, EnableMapAnnotationEditMode, SetDefaultLocation, DeleteAnnotations, 
            DeleteNumberedPois, DeleteAllPois, ShowMovingPredictionLine, SetTrackingColour, HideGeofenceHatching, DemoMode, 
            Obstructions, ObstructionSettings, ImportCharts, ShowLabels, Synchronisation, SyncAll, SyncDocuments, SyncPois, 
            SyncFlightLogs,SyncNow, IridiumContacts, CubicTest, CreateChecklist, DownloadChecklists, CurrentLog, LogHistory;

        /// <summary>
        /// Needs GarvelinMainForm.Instance and its menus to exist already. Each action is
        /// registered as soon as it is built, so the order of the calls below is the order of the
        /// entries in each menu.
        /// </summary>
        internal MapTabMenuItems([NotNull] MapTab mapTab, RouteManager routeManager, FlightLogPresenter flightLogPresenter)
        {
            var mainMenuItems = GarvelinMainForm.Instance.MenuItems;

            { //File

                // Once the dialog is disposed, the map's dynamic layers and the sidebar's
                // flight-log list are reloaded whatever the dialog returned.
                ImportFromGpx = new MenuAction("ImportFromGpx", (a, b) =>
                {
                    using (GpxImportOptionsForm f = new GpxImportOptionsForm(routeManager, flightLogPresenter))
                    {
                        if (f.DialogResult == DialogResult.OK)
                        {
                            f.ShowDialog();
                        }
                        else
                        {
                            f.Close();
                        }   
                    }

                    mapTab.UpdateDynamicLayers();
                    mapTab.SideBar.PopulateFlightLogs();
                }, Keys.None, MenuAction.Flags.HideInToolBar);

                // Each InsertBefore against Exit puts the item directly above Exit, so the File
                // entries appear in the order they are inserted here.
                mainMenuItems.File.InsertBefore(ImportFromGpx, mainMenuItems.Exit);

                ExportToGpx = new MenuAction("ExportRouteToGpx", (a, b) =>
                {
                    using (GpxExportOptionsForm f = new GpxExportOptionsForm(routeManager, flightLogPresenter))
                    {
                        f.ShowDialog();
                    }
                }, Keys.None, MenuAction.Flags.HideInToolBar);

                mainMenuItems.File.InsertBefore(ExportToGpx, mainMenuItems.Exit);

                // A null action adds a separator, here between the GPX pair and the print items.
                mainMenuItems.File.InsertBefore(null, mainMenuItems.Exit);

                PrintMap = new MenuAction("PrintMap", (a, b) => mapTab.PrintView(new Guid().ToString()), Keys.Control | Keys.P);
                mainMenuItems.File.InsertBefore(PrintMap, mainMenuItems.Exit);

                // Does nothing when no route is active; otherwise Focus frames the route before
                // the view is printed.
                PrintRoute = new MenuAction("PrintRoute", (a, b) =>
                {
                    if (routeManager.ActiveRoute != null)
                    {
                        mapTab.Map.Focus(routeManager.ActiveRoute);
                        mapTab.PrintView(new Guid().ToString());
                    }
                });
                mainMenuItems.File.InsertBefore(PrintRoute, mainMenuItems.Exit);


                //Seperator
                mainMenuItems.File.InsertBefore(null, mainMenuItems.Exit);
            }


            { //Route, Waypoints and POI's

                // Asks for confirmation first, and a No leaves everything unchanged. On Yes, the
                // route's name is blanked as well as its points, and ReloadMap then redraws the
                // map.
                NewRoute = new MenuAction("NewRoute", (a, b) =>
                {
                    if (System.Windows.Forms.DialogResult.Yes == GarvelinMessageBox.Show("MapScreen.ClearRoute", MessageBoxButtons.YesNo))
                    {
                        routeManager.DeleteCurrentRoute();        //Remove the existing route from TC
                        routeManager.ActiveRoute.Clear();         //Clear the currently active route in the UI
                        routeManager.ActiveRoute.Name = "";       //Clear the name
                        mapTab.ReloadMap();
                    }
                }, Keys.Control | Keys.N, MenuAction.Flags.HideInToolBar);
                mainMenuItems.Route.AppendSubAction(NewRoute);

				// RouteScreen builds the A-to-B route. On OK the map frames the resulting active
				// route, if there is one, and refreshes the dynamic layers; any other result
				// leaves the map as it was.
				NewRouteFromAtoB = new MenuAction("NewRouteFromAtoB", (a, b) =>
				{
					using (RouteScreen dialog = new RouteScreen(mapTab))
					{
						if (dialog.ShowDialog() == DialogResult.OK)
						{
							var route = routeManager.ActiveRoute;
							if (route != null)
							{
								mapTab.Map.Focus(route);
							}
							mapTab.UpdateDynamicLayers();
						}
					}

				}, Keys.Control|Keys.Shift|Keys.N);

				mainMenuItems.Route.AppendSubAction(NewRouteFromAtoB);

				mainMenuItems.Route.AppendSubAction(null); 

				// WaypointEntryForm takes typed coordinates, and the dynamic layers are redrawn
				// only when it returns OK.
				AddCoordinates = new MenuAction("AddCoordinates", (a, b) =>
                {
					using (WaypointEntryForm dialog = new WaypointEntryForm(mapTab))
					{
						if (dialog.ShowDialog() == DialogResult.OK)
						{
							mapTab.UpdateDynamicLayers();
						}
					}
				}, Keys.Control | Keys.Shift | Keys.C );

				mainMenuItems.Route.AppendSubAction(AddCoordinates);

				mainMenuItems.Route.AppendSubAction(null); 

				// SavedRouteList is given the map. After OK the layers are updated and the map
				// frames the active route; a null route is skipped.
				OpenRoute = new MenuAction("OpenRoute", (a, b) =>
				{
					using (var d = new SavedRouteList(mapTab.Map))
					{
						var result = d.ShowDialog();
						if (DialogResult.OK == result)
						{
							mapTab.UpdateDynamicLayers();
							var route = routeManager.ActiveRoute;
							if (route != null)
							{
								mapTab.Map.Focus(route);
							}
						}
					}
				}, Keys.Control | Keys.O);
            mainMenuItems.Route.AppendSubAction(OpenRoute);
                
            // Runs only when a route is active and CanSaveRoute agrees, and the name typed in
            // RouteSaveConfirmation is passed to TrySaveRoute. SaveRouteAs below runs the same
            // steps, with its own shortcut and hidden from the toolbar.
            SaveRoute = new MenuAction("SaveRoute", (a, b) =>
            {
            	if (routeManager.ActiveRoute != null && routeManager.CanSaveRoute())
				{
					using (var d = new RouteSaveConfirmation())
					{
						if (DialogResult.OK == d.ShowDialog())
						{
							routeManager.TrySaveRoute(d.RouteName);
						}
					}


				}
				
			}, Keys.Control|Keys.S);

            mainMenuItems.Route.AppendSubAction(SaveRoute);

            SaveRouteAs = new MenuAction("SaveRouteAs", (a, b) =>
            {
	            if (routeManager.ActiveRoute != null && routeManager.CanSaveRoute())
	            {
		            using (var d = new RouteSaveConfirmation())
		            {
			            if (DialogResult.OK == d.ShowDialog())
			            {
				            routeManager.TrySaveRoute(d.RouteName);
			            }
		            }
	            }
            }, Keys.Control|Keys.Shift|Keys.S,MenuAction.Flags.HideInToolBar);
            mainMenuItems.Route.AppendSubAction(SaveRouteAs);

            // The share form opens only when a route is active.
            ShareRoute = new MenuAction("ShareRoute", (a, b) =>
            {
                if (routeManager.ActiveRoute != null)
                {
                    using (ShareRouteForm form = new ShareRouteForm())
                    {
                        form.ShowDialog();
                    }
                }
            }, Keys.Control | Keys.Alt | Keys.S, MenuAction.Flags.HideInToolBar);
            mainMenuItems.Route.AppendSubAction(ShareRoute);


            // UDW Editor
            EditUDW = new MenuAction("EditUDW", (a, b) =>
            {
	            // The POI manager comes from the map engine's PointOfInterestMapExtension.
	            // ReloadMap runs once the modal dialog has closed, whatever it returned.
	            var picklistManager = mapTab.Map.MapEngine.GetMapExtension<PointOfInterestMapExtension>().PointOfInterestManager;


				using (var f = new ManagePoi3sForm(picklistManager,mapTab.Map.MapEngine,mapTab.FollowPoi))
	            {
		            f.ShowDialog(mapTab.FindForm());
		            mapTab.ReloadMap();
	            }
            });

            mainMenuItems.Route.AppendSubAction(null);
            mainMenuItems.Route.AppendSubAction(EditUDW);

            // Route to GE
            SendRouteToGoogleEarth = new MenuAction("SendRouteToGoogleEarth", (a, b) =>
            {
                var route = routeManager.ActiveRoute;
                // A null route does nothing. If opening the route fails, the action is disabled
                // and a message is shown; nothing in this class sets it back to enabled.
                if (route != null && !GoogleEarthRoutePresenter.OpenRouteInGoogleEarth(route))
                {
                    SendRouteToGoogleEarth.State = MenuAction.States.Disabled;
                    GarvelinMessageBox.Show("MapScreen.NoGoogleEarth", MessageBoxButtons.OK);
                }
            });
            mainMenuItems.Route.AppendSubAction(SendRouteToGoogleEarth);

            mainMenuItems.Route.AppendSubAction(null); //Seperator

            }

            { //Map

            //  LockToGPS
            LockToGPS = new MenuAction("LockToGPS", (a, b) =>
            {
                // Flips the engine's flag directly. The action starts Normal, whatever LockToGps
                // holds at that moment.
                mapTab.Map.MapEngine.LockToGps = !mapTab.Map.MapEngine.LockToGps;
            }, Keys.Control | Keys.G, MenuAction.Flags.IsToggleButton) { State = MenuAction.States.Normal };
            mainMenuItems.Route.AppendSubAction(LockToGPS);

            // UseRoadRouting exists only in ground scope; in any other scope the field stays null.
            if (SettingsManager.AppScope == AppScope.Ground)
            {
            UseRoadRouting = new MenuAction("UseRoadRouting", (a, b) =>
            {
                // Inverts the stored setting, and the start State below is read from that same
                // setting so the check mark matches it.
                SettingsManager.RoadRouteInGroundMode = !SettingsManager.RoadRouteInGroundMode;
            }, Keys.None, MenuAction.Flags.IsToggleButton)
            {
                State = SettingsManager.RoadRouteInGroundMode ? MenuAction.States.Selected : MenuAction.States.Normal
            };
            mainMenuItems.Route.AppendSubAction(UseRoadRouting);
            }


            ZoomIn = new MenuAction("ZoomIn", (a, b) => { mapTab.Map.ZoomIn(true); }, Keys.Add | Keys.Control);
            mainMenuItems.View.AppendSubAction(ZoomIn);

            ZoomOut = new MenuAction("ZoomOut", (a, b) => { mapTab.Map.ZoomOut(true); }, Keys.Subtract | Keys.Control);
            mainMenuItems.View.AppendSubAction(ZoomOut);

            // Frames the active route and ignores a null one.
            ZoomToRoute = new MenuAction("ZoomToRoute", (a, b) =>
            {
                var route = routeManager.ActiveRoute;
                if (route != null)
                {
                    mapTab.Map.Focus(route);
                }
            });
            mainMenuItems.View.AppendSubAction(ZoomToRoute);

            mainMenuItems.View.AppendSubAction(null);


            // The profile toggle exists only when ground mode is off. Its handler passes whether
            // the action is Selected to ShowRouteProfilePanel. Reading ShowRouteProfile inside its
            // own lambda works because the field is read when the action fires, after the
            // assignment has finished.
            if (ApplicationSettings.Current.GroundMode == OnOff.Off)
            {
                ShowRouteProfile = new MenuAction("ShowRouteProfile", ((o, e) => mapTab.ShowRouteProfilePanel(ShowRouteProfile.State == MenuAction.States.Selected)), Keys.None, MenuAction.Flags.IsToggleButton);
                mainMenuItems.View.AppendSubAction(ShowRouteProfile);
                mainMenuItems.View.AppendSubAction(null);
            }
            
            // ToggleSideBar takes no argument, unlike the data bar and nav bar handlers, which
            // pass the action's State; the sidebar toggle starts Selected.
            ToggleSidebar = new MenuAction("ToggleSideBar", (a, b) => mapTab.ToggleSideBar(), Keys.None, MenuAction.Flags.IsToggleButton);
            mainMenuItems.View.AppendSubAction(ToggleSidebar);
            ToggleSidebar.State = PRITEDEX.Freedom.Desktop.UI.MenuAction.States.Selected;    //Default

            // The data bar toggle needs ground mode off and touch mode on, and its start State
            // mirrors the MapDataBar setting.
            if (ApplicationSettings.Current.GroundMode == OnOff.Off && ApplicationSettings.Current.TouchMode == OnOff.On)
                {
                ToggleDatabar = new MenuAction("ToggleDataBar", ((a, b) => mapTab.ShowHideDatabar(ToggleDatabar.State == MenuAction.States.Selected)), Keys.Control | Keys.D, MenuAction.Flags.IsToggleButton);
                mainMenuItems.View.AppendSubAction(ToggleDatabar);
                ToggleDatabar.State = ApplicationSettings.Current.MapDataBar == OnOff.On ? MenuAction.States.Selected : MenuAction.States.Normal;

                }

            // The nav bar toggle exists only in touch mode and always starts Selected.
            if (ApplicationSettings.Current.TouchMode == OnOff.On)
                {
                ToggleMapNavbar = new MenuAction("ToggleMapNavBar", ((a, b) => mapTab.ShowHideMapNavbar(ToggleMapNavbar.State == MenuAction.States.Selected)), Keys.Control | Keys.M, MenuAction.Flags.IsToggleButton);
                mainMenuItems.View.AppendSubAction(ToggleMapNavbar);
                ToggleMapNavbar.State = MenuAction.States.Selected;
                }


            {
                // Map Chart selection
                var stack = new ToolStripComboBox { DropDownStyle = ComboBoxStyle.DropDownList, AutoSize = true };
                // Charts are grouped by family. With no families the combo box gets no text and no
                // items.
                IDictionary<string, IList<ChartInfo>> families = mapTab.Map.MapEngine.ChartManager.GetChartsByFamily();
                if (families.Count > 0)
                {
                    // The start text is the dictionary's first key, which need not be the first
                    // name in the sorted list built below.
                    stack.Text = families.Keys.First();
                }

                // Families are listed sorted by name. Each one is an item whose sub-items are the
                // series codes of its charts.
                foreach (var familyName in families.Keys.OrderBy(k => k))
                {
                    var family = new ToolStripMenuItem(familyName);
                    stack.Items.Add(family);

                    foreach (var chart in families[familyName])
                    {
                        family.DropDownItems.Add(chart.MapSeries.Code);
                    }
                }

                // An empty selection does nothing. Otherwise the display order is read from file,
                // and the entry that RemoveFamily returns for the chosen family is inserted at
                // index 0, so that family leads the order passed to OrderCharts. If no entry comes
                // back, nothing is reordered, but the tile layer is still refreshed.
                stack.SelectedIndexChanged += delegate(object s, EventArgs e)
                {
                    string family = stack.Text;
                    if (!string.IsNullOrEmpty(family))
                    {
                        ChartDisplayOrder displayOrder = ChartDisplayOrder.FromFile();
                        ChartFamilyDisplayOrder familyOrder = displayOrder.RemoveFamily(family);
                        if (familyOrder != null)
                        {
                            displayOrder.ChartFamilyOrders.Insert(0, familyOrder);
                            mapTab.Map.MapEngine.ChartManager.OrderCharts(displayOrder);
                        }
                        mapTab.Map.MapEngine.RefreshTileLayer();
                    }
                };
                // The combo box is wrapped as an action flagged HideInMenu and placed before
                // SendRouteToGoogleEarth.
                ChangeMapSeries = new MenuAction("ChangeMapSeries", stack, MenuAction.Flags.HideInMenu);
                mainMenuItems.View.InsertBefore(ChangeMapSeries, SendRouteToGoogleEarth);
            }
            // END - Map Chart selection
            }
            
            { //Tools

            // Vehicle Setup
            mainMenuItems.Tools.InsertBefore(new MenuAction("ShowVehicleSetup", (o, e) => 
				{
					// The vehicle form is shown modally with the map tab and its vehicle manager,
					// above the ThunderCloud account entry like the other Tools items.
					new VehicleSelectionForm(mapTab, mapTab.VehicleManager).ShowDialog();
				}),mainMenuItems.ThunderCloudAccount);

            ShowLabels = new MenuAction("ShowLabels", ((a, b) =>
                    {
                        SettingsManager.ShowUserLabels =
                            !SettingsManager.ShowUserLabels;
                        UserTrackingLabelFilter.Instance.Reset();
                    }), Keys.None, MenuAction.Flags.IsToggleButton);
            mainMenuItems.View.AppendSubAction(ShowLabels);
            // The start State mirrors ShowUserLabels, the setting the handler inverts before it
            // resets the shared label filter.
            ShowLabels.State = SettingsManager.ShowUserLabels ? MenuAction.States.Selected : MenuAction.States.Normal;

            //  Orbat display properties
            ShowOrbatDisplayProperties = new MenuAction("DisplayProperties", (s, e) =>
            {
                // The vector image is redrawn after the modal dialog closes.
                using (var f = new OrbatDisplayPropertiesForm(mapTab.Map.MapEngine))
                {
                    f.ShowDialog();
                    mapTab.Map.MapEngine.RedrawVectorImage();
                }
            }, Keys.None, MenuAction.Flags.HideInToolBar);
            mainMenuItems.Orbat.AppendSubAction(ShowOrbatDisplayProperties);

            // The AWES symbols and RGB colours of the ORBAT, as the display properties hold them.
            OrbatAwesMode = new MenuAction("OrbatAwesMode", (s, e) =>
            {
                // Unlike the toggles that invert a setting, this one copies the action's State
                // into the setting and then redraws. OrbatRgbColours below works the same way for
                // its own setting.
                SettingsManager.OrbatAwesMode = OrbatAwesMode.State == MenuAction.States.Selected;
                mapTab.Map.MapEngine.RedrawVectorImage();
            }, Keys.None, MenuAction.Flags.HideInToolBar | MenuAction.Flags.IsToggleButton);
            mainMenuItems.Orbat.AppendSubAction(OrbatAwesMode);
            OrbatAwesMode.State = SettingsManager.OrbatAwesMode ? MenuAction.States.Selected : MenuAction.States.Normal;

            OrbatRgbColours = new MenuAction("OrbatRgbColours", (s, e) =>
            {
                SettingsManager.OrbatRgbColour = OrbatRgbColours.State == MenuAction.States.Selected;
                mapTab.Map.MapEngine.RedrawVectorImage();
            }, Keys.None, MenuAction.Flags.HideInToolBar | MenuAction.Flags.IsToggleButton);
            mainMenuItems.Orbat.AppendSubAction(OrbatRgbColours);
            OrbatRgbColours.State = SettingsManager.OrbatRgbColour ? MenuAction.States.Selected : MenuAction.States.Normal;

            // The news page.
            ShowHttpNews = new MenuAction("ShowHttpNews", (s, e) =>
            {
                using (var f = new GarvelinHttpNewsForm())
                {
                    f.ShowDialog(mapTab.FindForm());
                }
            }, Keys.None, MenuAction.Flags.HideInToolBar);
            mainMenuItems.Tools.InsertBefore(ShowHttpNews, mainMenuItems.ThunderCloudAccount);

            //Map Annotations move all to tools menu
            mainMenuItems.Tools.Opening += Tools_Opening;
            // Tools_Opening, attached just above, reads IridiumContacts, which is assigned near
            // the end of this block. That works because the handler runs only when the menu opens,
            // after construction.
            EnableMapAnnotationEditMode = new MenuAction("MapAnnotationEditor", (s, e) =>
            {
                mapTab.EnableMapAnnotationDrawing = !mapTab.EnableMapAnnotationDrawing;
            }, Keys.None, MenuAction.Flags.IsToggleButton);
            mainMenuItems.Tools.InsertBefore(EnableMapAnnotationEditMode,mainMenuItems.ThunderCloudAccount);

            DeleteAnnotations = new MenuAction("DeleteAnnotations", (s, e) =>
            {
                // Each of the three delete actions clears one set in MapAnnotationsMapExtension
                // and then redraws the vector image; none of them asks for confirmation.
                mapTab.Map.MapEngine.GetMapExtension<MapAnnotationsMapExtension>().ClearMapAnnotations();
                mapTab.Map.MapEngine.RedrawVectorImage();
            }, Keys.None, MenuAction.Flags.HideInToolBar);
            mainMenuItems.Tools.InsertBefore(DeleteAnnotations,mainMenuItems.ThunderCloudAccount);
            DeleteNumberedPois = new MenuAction("DeleteNumberedPois", (s, e) =>
            {
                mapTab.Map.MapEngine.GetMapExtension<MapAnnotationsMapExtension>().ClearNumberedPois();
                mapTab.Map.MapEngine.RedrawVectorImage();
            }, Keys.None, MenuAction.Flags.HideInToolBar);
            mainMenuItems.Tools.InsertBefore(DeleteNumberedPois,mainMenuItems.ThunderCloudAccount);
            DeleteAllPois = new MenuAction("DeleteAllPois", (s, e) =>
            {
                mapTab.Map.MapEngine.GetMapExtension<MapAnnotationsMapExtension>().ClearAllPois();
                mapTab.Map.MapEngine.RedrawVectorImage();
            }, Keys.None, MenuAction.Flags.HideInToolBar);
            mainMenuItems.Tools.InsertBefore(DeleteAllPois,mainMenuItems.ThunderCloudAccount);
            ShowMovingPredictionLine = new MenuAction("ShowMovingPredictionLine", (s, e) =>
            {
                // Inverts the 30-minute prediction-line setting, and the start State below is read
                // from the same setting.
                SettingsManager.DrawMovingPOI30minPredictionLine =
                    !SettingsManager.DrawMovingPOI30minPredictionLine;
                mapTab.Map.MapEngine.RedrawVectorImage();
            },Keys.None,MenuAction.Flags.HideInToolBar|MenuAction.Flags.IsToggleButton);
            ShowMovingPredictionLine.State = SettingsManager.DrawMovingPOI30minPredictionLine ? MenuAction.States.Selected : MenuAction.States.Normal;
	        mainMenuItems.Tools.InsertBefore(ShowMovingPredictionLine, mainMenuItems.ThunderCloudAccount);
	        mainMenuItems.Tools.InsertBefore(null, mainMenuItems.ThunderCloudAccount);

            SetDefaultLocation = new MenuAction("SetDefaultLocation", (s, e) =>
            {

                // On OK only the HasDefaultLocation flag is cleared; the location itself is then
                // chosen through the map's right-click menu, as the message tells the user. Cancel
                // changes nothing.
                if (MessageBox.Show("Right-click on the map at the desired location and select Set Location",
                    "Set Default Location", MessageBoxButtons.OKCancel) == DialogResult.OK)
                {
                    SettingsManager.HasDefaultLocation = false;
                }

            }, Keys.None, MenuAction.Flags.HideInToolBar);
            mainMenuItems.Tools.AppendSubAction(null);
            mainMenuItems.Tools.AppendSubAction(SetDefaultLocation);

            // Tracking colour
            SetTrackingColour = new MenuAction("SetTrackingColour");
            mainMenuItems.Tools.AppendSubAction(null);
            mainMenuItems.Tools.AppendSubAction(SetTrackingColour);
            
            // colourIndex gives each swatch its position in TrackerColourManager's list, and that
            // position is what the handler stores as the tracking colour index.
            int colourIndex = 0;
            foreach (TrackerColour colour in TrackerColourManager.Instance.Colours)
            {
                var menuAction = new MenuAction("TrackingColour."+colour.Name, 
                    (s, e) =>
                    {
                      // s is the MenuAction, and its menu item's Tag holds the boxed index set
                      // below. The index goes to the active vehicle, the vehicles are saved, the
                      // aircraft image is reloaded and the peer tracker gets the same index. Under
                      // the default unchecked context the byte cast would wrap any index above
                      // 255.
                      MenuAction action = s as MenuAction;
                      mapTab.VehicleManager.ActiveVehicle.TrackingColourIndex =
                                (int)action.MenuItem.Tag;
                      mapTab.VehicleManager.Save();
                      mapTab.AircraftDynamicLayerPainter.LoadAircraftImage();
                      PeerTracker.Instance.TrackingColourIndex = (byte)(int)action.MenuItem.Tag;

                    });
   
                // The post-increment stores this colour's index (0 for the first), then leaves
                // colourIndex one ahead. So the check below, colourIndex == 1, is true only for the
                // first swatch.
                menuAction.MenuItem.Tag = colourIndex++;
                SetTrackingColour.AppendSubAction(menuAction);
                // Each swatch is a 24 by 24 bitmap filled with the colour's ARGB value. The
                // outline uses 23 because DrawRectangle covers width plus one pixel, so 0 to 23
                // stays inside the bitmap.
                menuAction.MenuItem.Image = new Bitmap(24, 24);
                using (var graphics = System.Drawing.Graphics.FromImage(menuAction.MenuItem.Image))
                {
                    using (Brush brush = new SolidBrush(Color.FromArgb((int)colour.ARGB)))
                    {
                            graphics.FillRectangle(brush,0, 0, 24, 24);
                        if (colourIndex == 1)
                            graphics.DrawRectangle(Pens.White, 0, 0, 23, 23);
                    }
                }
            }

            HideGeofenceHatching = new MenuAction("HideGeofenceHatching", (s, e) =>
            {
                // Copies State into the setting, then refreshes the dynamic layer rather than the
                // vector image.
                SettingsManager.HideGeofencesHatching = HideGeofenceHatching.State == MenuAction.States.Selected;
                mapTab.Map.MapEngine.RefreshDynamicLayer();
            },Keys.None, MenuAction.Flags.IsToggleButton);
            mainMenuItems.Tools.AppendSubAction(HideGeofenceHatching);
            HideGeofenceHatching.State = SettingsManager.HideGeofencesHatching ?  MenuAction.States.Selected : MenuAction.States.Normal;

            // Synchronisation
            Synchronisation = new MenuAction("Synchronisation");
            mainMenuItems.Tools.AppendSubAction(null);
            mainMenuItems.Tools.AppendSubAction(Synchronisation);
            // Synchronisation_Opening resets the three toggles from settings each time the submenu
            // opens.
            Synchronisation.Opening += Synchronisation_Opening;

            // Each sync toggle inverts its own setting, and its start State is read from that
            // setting.
            SyncDocuments = new MenuAction("SyncDocuments", (s, e) => SettingsManager.SyncDocuments = !SettingsManager.SyncDocuments,Keys.None,MenuAction.Flags.IsToggleButton);
            Synchronisation.AppendSubAction(SyncDocuments);
            SyncDocuments.State = SettingsManager.SyncDocuments ? MenuAction.States.Selected : MenuAction.States.Normal;

            SyncPois = new MenuAction("SyncPois", (s, e) => SettingsManager.SyncPois = !SettingsManager.SyncPois, Keys.None, MenuAction.Flags.IsToggleButton);
            Synchronisation.AppendSubAction(SyncPois);
            SyncPois.State = SettingsManager.SyncPois ? MenuAction.States.Selected : MenuAction.States.Normal;

            SyncFlightLogs = new MenuAction("SyncFlightLogs", (s, e) => SettingsManager.SyncFlightlogs = !SettingsManager.SyncFlightlogs, Keys.None, MenuAction.Flags.IsToggleButton);
            Synchronisation.AppendSubAction(SyncFlightLogs);
            SyncFlightLogs.State = SettingsManager.SyncFlightlogs ? MenuAction.States.Selected : MenuAction.States.Normal;

            Synchronisation.AppendSubAction(null);

            // SyncNow calls the document manager's synchronise directly, without checking any of
            // the toggles.
            SyncNow = new MenuAction("SyncNow", (s, e) => DocumentManager.Instance.SynchroniseDocuments());
            Synchronisation.AppendSubAction(SyncNow);

            // DemoMode
            DemoMode = new MenuAction("DemoMode", (s, e) => mapTab.DemoModeEnabled = DemoMode.State == MenuAction.States.Selected, Keys.None, MenuAction.Flags.IsToggleButton);
            mainMenuItems.Tools.AppendSubAction(null);
            mainMenuItems.Tools.AppendSubAction(DemoMode);
            // Demo mode always starts off, and the handler sets the map tab's DemoModeEnabled from
            // State.
            DemoMode.State = MenuAction.States.Normal;

            // Obstructions
            Obstructions = new MenuAction("Obstructions", (s, e) =>
            {
                // Without an obstruction renderer the setting and the filter are left as they are
                // and a message is shown instead.
                var renderer = VectorManager.Instance.GetRenderer<ObstructionDefinition2>();

                if (renderer != null)
                {
                    // When shown, obstructions for the route are loaded; when hidden, route
                    // obstructions are cleared and the alert label is hidden. Both the dynamic
                    // layer and the vector image are then refreshed.
                    SettingsManager.ShowObstructions = this.Obstructions.State == MenuAction.States.Selected;
                    renderer.Filter.ShowOnMap = SettingsManager.ShowObstructions;

                    if (SettingsManager.ShowObstructions)
                    {
                        mapTab.Map.MapEngine.GetMapExtension<ObstructionsMapExtension>().LoadObstructionsForRoute();
                    }
                    else
                    {
                        mapTab.Map.MapEngine.GetMapExtension<ObstructionsMapExtension>().ClearRouteObstructions();
                        mapTab.ObstructionAlertLabel.Visible = false;
                    }

                    mapTab.Map.MapEngine.RefreshDynamicLayer();
                    mapTab.Map.MapEngine.RedrawVectorImage();
                }
                else
                {
                    MessageBox.Show("Obstructions are not installed. Please check subscriptions.", "Obstructions");
                }
            }, Keys.None, MenuAction.Flags.IsToggleButton);
            mainMenuItems.Tools.AppendSubAction(null);
            mainMenuItems.Tools.AppendSubAction(Obstructions);
            // The start State mirrors ShowObstructions, but the renderer's filter is set only when
            // the action runs.
            this.Obstructions.State = SettingsManager.ShowObstructions ? MenuAction.States.Selected : MenuAction.States.Normal;



            ObstructionSettings = new MenuAction("ObstructionSettings", (s, e) =>
            {
                // Uses the same renderer check as the toggle, and without a renderer the settings
                // form is not opened.
                if (VectorManager.Instance.GetRenderer<ObstructionDefinition2>() == null)
                {
                    MessageBox.Show("Obstructions are not installed. Please check subscriptions.", "Obstructions");
                    return;
                }

                using (var f = new ObstructionSettingsForm())
                {
					// Shown modally with the map tab as owner.
					f.ShowDialog(mapTab);
                }
            });
            mainMenuItems.Tools.AppendSubAction(ObstructionSettings);

            // Chart Importer
            ImportCharts = new MenuAction("ImportCharts", (s, e) =>
                                                                 {
                                                                     using (var f = new ChartInstallerForm())
                                                                     {
                                                                         f.ShowDialog();
                                                                     }
                                                                     // The catalogue is read again so the charts installed show on the map.
                                                                     ChartManager.Rebuild(false);
                                                                     mapTab.Map.MapEngine.RefreshTileLayer();
                                                                 });
            mainMenuItems.Tools.AppendSubAction(ImportCharts);


            IridiumContacts =
                new MenuAction("IridiumContacts", (s, e) =>
                                                   {
                                                       // The list is opened with true, and its menu entry's
                                                       // visibility is set by Tools_Opening.
                                                       using (var f = new IridiumContactList(true))
                                                       {
                                                           f.ShowDialog();
                                                       }
                                                   });
            mainMenuItems.Tools.AppendSubAction(IridiumContacts);

            }

        { //Checklists
                // Checklist forms are opened modeless with Show and owned by the map tab. Each
                // click creates a new form, so several can stay open while the map is used.
                CreateChecklist = new MenuAction("Create/Edit Checklist", (s, e) =>
                {
                    var checklistForm = new CreateChecklistForm();
                    checklistForm.Show(mapTab);
                });
                mainMenuItems.Checklists.AppendSubAction(CreateChecklist);

                DownloadChecklists = new MenuAction("Download Checklists", (s, e) =>
                {
                    var checklistForm = new ChecklistDownloadForm();
                    checklistForm.Show(mapTab);
                });
                mainMenuItems.Checklists.AppendSubAction(DownloadChecklists);

                // Each opening rebuilds the list. Separators and entries that carry a Checklist
                // are collected first and removed after the scan, so the collection is not changed
                // while it is enumerated. Then a separator and one entry per loaded file are
                // added; without the removal, these would pile up on every opening.
                mainMenuItems.Checklists.Opening += delegate(object s, EventArgs e)
                {
                    List<ToolStripItem> oldItems = new List<ToolStripItem>();
                    foreach (ToolStripItem item in mainMenuItems.Checklists.MenuItem.DropDownItems)
                    {
                        if (item is ToolStripSeparator)
                            oldItems.Add(item);
                        // Dynamic entries are recognised by the Checklist stored in their
                        // MenuAction Tag, which the loop below sets.
                        if (item.Tag is MenuAction && (item.Tag as MenuAction).Tag is Checklist)
                            oldItems.Add(item);
                    }

                    foreach (var item in oldItems)
                        mainMenuItems.Checklists.MenuItem.DropDownItems.Remove(item);

                    mainMenuItems.Checklists.AppendSubAction(null);

                    // The checklist folder is created when missing, since Directory.GetFiles
                    // throws on a folder that does not exist.
                    var directory = SystemSettings.Current.ChecklistDirectory;
                    if (!Directory.Exists(directory))
                        Directory.CreateDirectory(directory);
                    string[] files = Directory.GetFiles(directory, "*.checklist");
                    var checklists = new List<Checklist>();
                    foreach (var file in files)
                    {
                        // A file that deserialises to null is skipped.
                        var checklist = XmlSerialisationSupport.DeserialiseFromFile<Checklist>(file);
                        if (checklist != null)
                        {
                            checklists.Add(checklist);
                        }
                    }

                    foreach (var item in checklists)
                    {
                        // item is a fresh variable on each foreach pass, so each entry opens its
                        // own checklist. The checklist is also stored in the Tag that the removal
                        // test above looks for.
                        MenuAction ma = new MenuAction(item.Title, (sa, ea) =>
                                                                       {
                                                                           var checklistForm = new ChecklistForm(item);
                                                                           checklistForm.Show(mapTab);
                                                                       });
                        ma.Tag = item;
                        mainMenuItems.Checklists.AppendSubAction(ma);
                    }
                };
                }
            { //Mission Logger
                // Opens the logging form modally for the map tab; LogHistory below is a submenu
                // that is filled each time the Mission Log menu opens.
                CurrentLog = new MenuAction("Current Log", (s, e) =>
                {
                    var logEditorForm = new MissionLoggingForm(mapTab);
                    logEditorForm.ShowDialog();
                });
                mainMenuItems.MissionLog.AppendSubAction(CurrentLog);

                LogHistory = new MenuAction("Log History");
                mainMenuItems.MissionLog.AppendSubAction(LogHistory);

                mainMenuItems.MissionLog.Opening += delegate(object s, EventArgs e)
                {
                    // Cleared first so that repeated openings do not duplicate entries.
                    LogHistory.MenuItem.DropDownItems.Clear();

                    // Logs are read from the Journey Logs folder under the custom documents
                    // directory, which is created if missing.
                    var directory = System.IO.Path.Combine(DocumentManager.Instance.CustomDocumentsDirectoryPath,
                                                "Journey Logs");

                    if (!Directory.Exists(directory))
                        Directory.CreateDirectory(directory);

                    string[] files = Directory.GetFiles(directory, "*.abjl");
                    foreach (var file in files)
                    {
                        // Files for which Log.FromFile returns null are skipped.
                        var log = Log.FromFile(file);
                        if (log != null)
                        {
                            // The menu text is the file name without extension, cut to 16
                            // characters, with dots shown as colons: a 20-character name keeps its
                            // first 16, and "ab.cd" becomes "ab:cd".
                            var name = System.IO.Path.GetFileNameWithoutExtension(file);
                            if (name.Length > 16)
                                name = name.Substring(0, 16);
                            MenuAction ma = new MenuAction(name.Replace(".",":"), (sa, ea) =>
                            {
                                // Each entry captures its own log and opens the form on it.
                                var logEditorForm = new MissionLoggingForm(mapTab, log);
                                logEditorForm.ShowDialog();
                            });

                            LogHistory.AppendSubAction(ma);
                        }
    
                    }
                };

                }
            }

        /// <summary>
        /// Called each time Tools opens; the Iridium entry is available only while
        /// SendWaypointsToIridium is on.
        /// </summary>
        private void Tools_Opening(object sender, EventArgs e)
        {
            IridiumContacts.Available = SettingsManager.SendWaypointsToIridium;
        }

        /// <summary>
        /// Runs on each opening of the Synchronisation submenu and resets the three toggles from
        /// the settings their handlers write, so the check marks follow changes made elsewhere.
        /// </summary>
        private void Synchronisation_Opening(object sender, EventArgs e)
        {
            Console.WriteLine("Synchronisation_Opening");
            SyncDocuments.State = SettingsManager.SyncDocuments ? MenuAction.States.Selected : MenuAction.States.Normal;
            SyncPois.State = SettingsManager.SyncPois ? MenuAction.States.Selected : MenuAction.States.Normal;
            SyncFlightLogs.State = SettingsManager.SyncFlightlogs ? MenuAction.States.Selected : MenuAction.States.Normal;
        }
    }
}
