/*
 * A WinForms control that hosts the map engine and turns mouse drags, wheel turns and
 * double-clicks into pans and zooms. A fast drag ends in a decaying fling. Zoom steps and fling
 * frames run as callbacks on one shared timer. When an animation ends, or a drag finishes without
 * a fling, the view's top-left world pixel and scale are written to a file, at most once every two
 * seconds, and the constructor reads that file back. MapToolTipManager works on the same control:
 * once the pointer rests, it lists the airfields, airspaces, navaids and notams near the mouse
 * location and has the engine's dynamic layer outline them.
 */
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Service;
using PRITEDEX.Freedom.Settings;
using PRITEDEX.Freedom.DataAccess.Airspace;
using PRITEDEX.Freedom.DataAccess.Navaids;
using PRITEDEX.Freedom.DataAccess.Notams;
using PRITEDEX.Freedom.DataAccess.Airfields;
using PRITEDEX.Freedom.DataAccess.Runways;
using PRITEDEX.Freedom.Desktop.UI.Garvelin_Controls.NewGUI;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Desktop.MapEngine.NewEngine;
using Garvelin.Vector;
using Garvelin.Vector.Domain;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace PRITEDEX.Freedom.Desktop.UI.UserControls
{
	public class Map : UserControl
	{
		/// <summary>
		/// A subscriber returns true to claim a mouse event; a claimed event stops the control from
		/// starting or continuing its own drag pan.
		/// </summary>
		public delegate bool MapMouseDownHandler( MouseEventArgs e );
		public delegate bool MapMouseMoveHandler( MouseEventArgs e );
		public delegate bool MapMouseUpHandler( MouseEventArgs e );

		private const double PAN_PERCENT = 0.1;

		private Point _mouseXY;
		private Location _mouseLocation;

		private readonly Garvelin.Desktop.MapEngine.NewEngine.MapEngine _mapEngine;
		private readonly MapToolTipManager _toolTipManager;

		/// <summary>
		/// The running zoom frame callback reads these two fields, so starting another zoom
		/// replaces both.
		/// </summary>
		private float _endZoomScale;
		private float _zoomIncrement;

		private Timer _animationTimer;
		private float _xPerTimerTick;
		private float _yPerTimerTick;
		/// <summary>
		/// The two most recent drag steps and their times; PanComplete divides the last step by the
		/// gap between these two times to get the fling speed.
		/// </summary>
		private Point _secondLastPanPosition;
		private Point _lastPanPosition;
		private DateTime _secondLastPanTime;
		private DateTime _lastPanTime;
		/// <summary>
		/// DateTime.MinValue lets the first save pass the two-second throttle.
		/// </summary>
		private DateTime _lastSaveTime = DateTime.MinValue;

		/// <summary>
		/// Matches the 33 ms timer interval, so a speed in pixels per second divided by this gives
		/// pixels per tick.
		/// </summary>
		private const int ANIMATE_PER_SECOND = 30;

		public event EventHandler MapReloaded;

		private bool Loaded
		{
			get;
			set;
		}

		/// <summary>
		/// Order matters here: the engine must exist before RestoreMapView writes into it and
		/// before MapToolTipManager reads MapEngine from this control.
		/// </summary>
		public Map()
		{
			MouseMove += this.Map_MouseMove;
			MouseDown += this.Map_MouseDown;
			Resize += this.Map_Resize;
			MouseUp += this.Map_MouseUp;

			SetStyle( ControlStyles.OptimizedDoubleBuffer, true );
			SetStyle( ControlStyles.AllPaintingInWmPaint, true );
			SetStyle( ControlStyles.ResizeRedraw, true );
			SetStyle( ControlStyles.UserPaint, true );

			this.Disposed += new EventHandler( this.Map_Disposed );

			this.Loaded = true;

			this.MouseDoubleClick += this.Map_MouseDoubleClick;
			this.MouseWheel += this.Map_MouseWheel;

			NotamHolder.Start();

			// The engine receives MainThreadInvoke to run work on the UI thread and Invalidate to
			// request repaints; its screen size comes from the size at construction, and
			// Map_Resize keeps it current after that.
			this._mapEngine = new Garvelin.Desktop.MapEngine.NewEngine.MapEngine( MainThreadInvoke, this.Invalidate )
			{
				EnableRendering = true,
				ScreenSize = new Size( Width, Height )
			};

			this.RestoreMapView();
			_toolTipManager = new MapToolTipManager( this ); 
		}

		public Garvelin.Desktop.MapEngine.NewEngine.MapEngine MapEngine
		{
			get { return _mapEngine; }
		}

		private void Map_MouseDoubleClick( object sender, MouseEventArgs e )
		{
			_mapEngine.ZoomCentreOnScreen( e.Location );
		}

		private void Map_MouseWheel( object sender, MouseEventArgs e )
		{
			ZoomPanOnLocation( e.Location, e.Delta > 0 );
		}

		/// <summary>
		/// Invoke blocks until the action has run on the control's thread; any exception, including
		/// one thrown by the action, is logged and swallowed, so the engine's caller carries on.
		/// </summary>
		private void MainThreadInvoke( Action action )
		{
			try
			{
				Invoke( action );
			}
			catch( Exception ex )
			{
				Logging.Instance.LogError( "Map invoke main failed", ex );
			}
		}

		private void Map_MouseEnter( object sender, System.EventArgs e )
		{
		}

		private void Map_Disposed( object sender, EventArgs e )
		{
		}

		public bool EnableRendering
		{
			get { return _mapEngine.EnableRendering; }
			set { _mapEngine.EnableRendering = value; }
		}

		public void ZoomIn( bool animate = true )
		{
			if( LicenseManager.UsageMode != LicenseUsageMode.Designtime )
			{
				// Doubles the scale in steps of one fifth of the gap. For example, scale 4 gives
				// an end of 8 and an increment of 0.8, and each frame adds 0.8 until Scale is no
				// longer below 8. ZoomInDidComplete is raised once the animation is scheduled,
				// before the first frame runs.
				float initScale = _mapEngine.Scale;
				_endZoomScale = _mapEngine.Scale * 2;
				_zoomIncrement = (_endZoomScale - initScale) / 5;

				DoAnimation( () =>
				{
					_mapEngine.ZoomOnCentreTo( _mapEngine.Scale + _zoomIncrement );
					return _mapEngine.Scale < _endZoomScale;
				} );
				
				if( ZoomInDidComplete != null )
				{
					ZoomInDidComplete( this, EventArgs.Empty );
				}
			}
		}
		
		public void ZoomOut( bool animate = true )
		{
			if( LicenseManager.UsageMode != LicenseUsageMode.Designtime )
			{
				// The mirror of ZoomIn: halving scale 4 gives an end of 2 and an increment of -0.4
				// per frame, applied until Scale is no longer above 2.
				float initScale = _mapEngine.Scale;
				_endZoomScale = _mapEngine.Scale / 2;
				_zoomIncrement = (_endZoomScale - initScale) / 5;
				
				DoAnimation( () =>
				{
					_mapEngine.ZoomOnCentreTo( _mapEngine.Scale + _zoomIncrement );
					return _mapEngine.Scale > _endZoomScale;
				} );

				if( ZoomOutDidComplete != null )
				{
					ZoomOutDidComplete( this, EventArgs.Empty );
				}
			}
		}
		
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
			Browsable( false )]
		public int ZoomLevel
		{
			get { return _mapEngine.OsmZoomLevel; }
			set
			{
			}
		}

		public int DefaultZoomLevel
		{
			get
			{
				if( LicenseManager.UsageMode != LicenseUsageMode.Designtime ) // If not at design time
				{
					return 10;
				}
				return 1;
			}
		}

		public void Focus( Location location )
		{
			_mapEngine.CentreOnLocation( location );
			Invalidate();
		}

		/// <summary>
		/// A null route leaves the view unchanged. Otherwise the map zooms to a region centred on
		/// the route's bounding box, with half-spans of 0.8 of the box's full spans, so 1.6 times
		/// the box: a box 10 degrees tall gives a region from centre+8 to centre-8.
		/// </summary>
		public void Focus( Route route )
		{
			if( route == null )
				return;

			var fit = route.BoundingBox;
			var diffLon = fit.BottomSouthEast.Longitude - fit.TopNorthWest.Longitude;
			var diffLat = fit.TopNorthWest.Latitude - fit.BottomSouthEast.Latitude;

			var center = new Location( fit.TopNorthWest.Latitude - diffLat / 2.0, fit.TopNorthWest.Longitude + diffLon / 2.0 );

			fit = new Garvelin.Components.Common.Region( new Location( center.Latitude + (diffLat / 10 * 8), center.Longitude - (diffLon / 10 * 8), 0 ), new Location( center.Latitude - (diffLat / 10 * 8), center.Longitude + (diffLon / 10 * 8), 0 ) );

			_mapEngine.ZoomToGeoRegion( fit );
		}

		public void Focus( FlightLog flightLog )
		{
		}

		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
			Browsable( false )]
		public Location CenterLocation
		{
			get { return _mapEngine.CentreLocation; }
		}

		public void Reload( Location centerLocation )
		{
			if( MapReloaded != null )
			{
				MapReloaded( null, EventArgs.Empty );
			}
		}

		public Point MouseXY
		{
			get { return _mouseXY; }
		}

		public Location MouseLocation
		{
			get { return _mouseLocation; }
		}

		public MapToolTipManager ToolTipManager
		{
			get { return _toolTipManager; }
		}

		private void Map_Resize( object sender, System.EventArgs e )
		{
			// Zero sizes, as when the window is minimized, are not passed on, so the engine keeps
			// its last non-zero screen size.
			if( _mapEngine != null && Width > 0 && Height > 0 )
			{
				_mapEngine.ScreenSize = new Size( Width, Height );
			}
		}


		/// <summary>
		/// Left empty so the background is not erased before OnPaint, which hands drawing to the
		/// engine.
		/// </summary>
		protected override void OnPaintBackground( PaintEventArgs e )
		{
		}

		protected override void OnPaint( PaintEventArgs e )
		{
			if( _mapEngine != null )
			{
				_mapEngine.Paint( e.Graphics );
			}
		}


		public void ZoomPanOnLocation( Point mouseLocation, bool zoomIn )
		{
			_mapEngine.ZoomPanOnLocation( mouseLocation, zoomIn );

			Invalidate();
		}

		public void PanTo( Location loc )
		{
			_mapEngine.CentreOnLocation( loc );

			Invalidate();
		}

		/// <summary>
		/// Shifts the view by a screen-pixel delta and records it as the latest of the two samples
		/// used for fling speed. It also cancels any running animation, so a new drag stops a fling
		/// or zoom without saving the view. A zero delta returns before anything is recorded, so it
		/// cannot overwrite the last real step.
		/// </summary>
		public void Pan( int x, int y, bool isDragPan = true )
		{
			if( x == 0 && y == 0 )
			{
				return;
			}

			_mapEngine.PanBy( x, y );
			_secondLastPanPosition = _lastPanPosition;
			_secondLastPanTime = _lastPanTime;
			_lastPanPosition = new Point( x, y );
			_lastPanTime = DateTime.Now;

			if( _animationTimer != null )
			{
				_animationTimer.Stop();
				_animationTimer.Dispose();
				_animationTimer = null;
			}

			Invalidate();
		}

		public event EventHandler PanDidComplete;
		public event EventHandler ZoomInDidComplete;
		public event EventHandler ZoomOutDidComplete;

		/// <summary>
		/// Decides whether to fling after a drag. The last step must exceed 5 pixels on some axis
		/// and follow the step before it within 0.3 s. For example, a last step of (20, 0) taken
		/// 0.1 s after the previous one gives 20 / 0.1 / 30 ≈ 6.67 pixels per tick; frames then
		/// round to 7, 5, 3, 2, 2, 1, 1, 1 as the speed decays by 0.7 each tick, and the fling ends
		/// on the tick that rounds to 0.
		/// </summary>
		public void PanComplete()
		{
			if( _animationTimer != null )
			{
				_animationTimer.Stop();
				_animationTimer.Dispose();
				_animationTimer = null;
			}

			if( _lastPanPosition.X > 5 || _lastPanPosition.X < -5 || _lastPanPosition.Y > 5 || _lastPanPosition.Y < -5 )
			{
				// If the earlier step is old, or never happened so its time is still
				// DateTime.MinValue, the gap is large and the view is saved without a fling.
				if( (_lastPanTime - _secondLastPanTime).TotalSeconds < 0.3 )
				{
					var secondsPerLastPan = (float) (_lastPanTime - _secondLastPanTime).TotalSeconds;

					_xPerTimerTick = _lastPanPosition.X / secondsPerLastPan / ANIMATE_PER_SECOND;
					_yPerTimerTick = _lastPanPosition.Y / secondsPerLastPan / ANIMATE_PER_SECOND;

					// A zero gap makes the speed infinite; that case, and speeds of 400 or more
					// pixels per tick, fall back to saving without a fling.
					if( !float.IsInfinity( _xPerTimerTick ) && !float.IsInfinity( _yPerTimerTick ) &&
						_xPerTimerTick < 400 && _xPerTimerTick > -400 && _yPerTimerTick < 400 && _yPerTimerTick > -400 )
					{
						DoAnimation( () =>
						{
							var x = (int) Math.Round( _xPerTimerTick );
							var y = (int) Math.Round( _yPerTimerTick );
							_mapEngine.PanBy( x, y );
							_xPerTimerTick *= 0.7f;
							_yPerTimerTick *= 0.7f;

							if( x == 0 && y == 0 )
							{
								return false;
							}
							return true;
						} );
					}
					else
					{
						SaveCurrentMapView();
					}
				}
				else
				{
					SaveCurrentMapView();
				}
			}
			else
			{
				SaveCurrentMapView();
			}

			// Raised at once, before any fling frame has run.
			if( PanDidComplete != null )
			{
				PanDidComplete( this, EventArgs.Empty );
			}
		}

		/// <summary>
		/// Runs animateFrame about every 33 ms until it returns false. Only one animation exists at
		/// a time, so this call discards any running one without saving the view. The view is saved
		/// when the frame callback itself ends the animation.
		/// </summary>
		public void DoAnimation( Func<bool> animateFrame )
		{
			this._animateFrame = animateFrame;

			if( _animationTimer != null )
			{
				_animationTimer.Stop();
				_animationTimer.Dispose();
				_animationTimer = null;
			}

			_animationTimer = new Timer();
			_animationTimer.Tick += AnimateTimerTick;
			_animationTimer.Interval = 33;
			_animationTimer.Start();
		}

		private Func<bool> _animateFrame = null;

		private void AnimateTimerTick( object sender, EventArgs e )
		{
			// The save runs only on the tick that tears down the timer.
			if( _animateFrame == null || !_animateFrame() )
			{
				if( _animationTimer != null )
				{
					_animationTimer.Stop();
					_animationTimer.Dispose();
					_animationTimer = null;
					SaveCurrentMapView();
				}
			}
		}

		/// <summary>
		/// Reads the "left,top,scale" text written by SaveCurrentMapView. A missing file, a field
		/// count other than three, text these styles reject (they accept digits and a decimal point
		/// but no sign or exponent) or NaN all leave the engine's initial view in place.
		/// </summary>
		private void RestoreMapView()
		{
			if( File.Exists( SystemSettings.Current.MapViewFilePath ) == true )
			{
				string mapView = File.ReadAllText( SystemSettings.Current.MapViewFilePath );

				var vals = mapView.Split( ',' );

				float xTopLeft, yTopLeft, scale;
				if( vals.Length == 3 && float.TryParse( vals[0], NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out xTopLeft ) && 
					float.TryParse( vals[1], NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out yTopLeft ) && 
					float.TryParse( vals[2], NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out scale )  &&
					!float.IsNaN( xTopLeft ) && !float.IsNaN( yTopLeft ) && !float.IsNaN( scale ) )
				{
					_mapEngine.WorldPixelTopLeft = new PointF( xTopLeft, yTopLeft );
					_mapEngine.Scale = scale;
				}
			}
		}

		private void SaveCurrentMapView()
		{
			// Inside the two-second window a save is dropped, not postponed. Values use the
			// invariant culture and up to ten decimals, for example "1234.5,678.25,0.5".
			if( (DateTime.Now - _lastSaveTime).TotalSeconds > 2 )
			{
				float left = _mapEngine.WorldPixelTopLeft.X,
					top = _mapEngine.WorldPixelTopLeft.Y,
					scale = _mapEngine.Scale;

				if( !float.IsNaN( left ) && !float.IsNaN( top ) && !float.IsNaN( scale ) )
				{
					File.WriteAllText( SystemSettings.Current.MapViewFilePath,
						string.Format( "{0},{1},{2}", left.ToString( "0.##########", CultureInfo.InvariantCulture ),
						top.ToString( "0.##########", CultureInfo.InvariantCulture ), 
						scale.ToString( "0.##########", CultureInfo.InvariantCulture ) ) );
					_lastSaveTime = DateTime.Now;
				}
			}
		}

		public Location LocationAt( Point point )
		{
			return _mapEngine.ScreenToLatitudeLongitude( point.X, point.Y );
		}

		private void Map_MouseDown( object sender, MouseEventArgs e )
		{
			bool handled = false;
			// The position is stored before subscribers run, so they can read MouseLocation. A
			// left press that no subscriber claims starts a drag from this point.
			SetMapPosition( e );
			if( MapMouseDownEvent != null )
			{
				handled = MapMouseDownEvent( e );
			}
			if( !handled && e.Button == MouseButtons.Left )
			{
				_mouseMoved = false;
				_mouseDown = true;
				_mouseDownPosition = new Point( e.X, e.Y );
			}
		}

		public void ShowAirfieldInformation( AirfieldDefinition airfieldDefinition )
		{
			// Builds a one-off panel at the last mouse position. It lists, in order: the altitudes
			// when non-zero, PMI text unless PmiId is 'X' or '0', frequencies, runways from
			// RunwayReader and each fuel in FuelTypes. Clicking the panel removes it; the next
			// press on the map removes and disposes it.
			LayoutItem tooltip = new LayoutItem();

			tooltip.Title.Text = string.Format( "{0} {1}", airfieldDefinition.Name, airfieldDefinition.IcaoCode );

			var sb = new StringBuilder();

			if( airfieldDefinition.Altitude != 0 )
			{
				sb.AppendLine( string.Format( "Altitude: {0}", airfieldDefinition.Altitude ) );
			}
			if( airfieldDefinition.PatternAltitude != 0 )
			{
				sb.AppendLine( string.Format( "Pattern Altitude: {0}", airfieldDefinition.PatternAltitude ) );
			}
			if( airfieldDefinition.PmiId != 'X' && airfieldDefinition.PmiId != '0' )
			{
				sb.AppendLine( VocabularyService.Instance.GetText( "PMI" + "_" + airfieldDefinition.PmiId.ToString() ) );
			}

			if( airfieldDefinition.Frequencies.Count > 0 )
			{
				sb.AppendLine( "Communication Frequencies:" );

				for( int i = 0; i < airfieldDefinition.Frequencies.Count; ++i )
				{
					// Frequency values show three integer and three decimal digits, so 118.5
					// prints as 118.500.
					sb.AppendLine( string.Format( "\t{0} {1:000.000} {2}",
						airfieldDefinition.Frequencies.Get( i ).Type,
						airfieldDefinition.Frequencies.Get( i ).Value,
						airfieldDefinition.Frequencies.Get( i ).CommUnit ) );
				}
			}

			var runways = RunwayReader.Default.GetAirfieldRunways( airfieldDefinition.IcaoCode );

			if( runways.Count > 0 )
			{
				sb.AppendLine( "Runways:" );
				for( int i = 0; i < runways.Count; ++i )
				{
					sb.AppendLine( string.Format( "{0} {1}x{2}m {3}", runways[i].WrappedEntity.GetDescription(), runways[i].WrappedEntity.Length, runways[i].WrappedEntity.Width, runways[i].WrappedEntity.Surface ) );
				}
			}

			if( (int) airfieldDefinition.FuelTypes > 0 )
			{
				sb.AppendLine( "Fuels Available:" );
				var ew = new EnumWrapper( typeof( FuelType ), false );
				for( int i = 0; i < ew.Count; ++i )
				{
					// FuelTypes is used as a bit set: a fuel is listed when its enum value shares
					// any bit with it.
					if( ((int) airfieldDefinition.FuelTypes & ew[i].Value) > 0 )
					{
						sb.AppendLine( string.Format( "{0} ", VocabularyService.Instance.GetEnumText( ew[i].Key, false ) ) );
					}
				}
			}

			tooltip.Top = _mouseXY.Y;
			tooltip.Left = _mouseXY.X;
			tooltip.Message.Text = sb.ToString();
			tooltip.Click += ( object obj, EventArgs args ) =>
			{
				tooltip.Hide();
				Controls.Remove( tooltip );
			};
			tooltip.Title.Click += ( object obj, EventArgs args ) =>
			{
				tooltip.Hide();
				Controls.Remove( tooltip );
			};
			tooltip.Message.Click += ( object obj, EventArgs args ) =>
			{
				tooltip.Hide();
				Controls.Remove( tooltip );
			};
			MouseDown += ( object obj, MouseEventArgs args ) =>
			{
				tooltip.Hide();
				Controls.Remove( tooltip );
				tooltip.Dispose();
			};

			// The panel is added to Controls only when some line was built; Show and BringToFront
			// run either way.
			if( tooltip.Message.Text.Length > 0 )
				Controls.Add( tooltip );
			tooltip.Show();
			tooltip.BringToFront();
		}

		private void Map_MouseMove( object sender, MouseEventArgs e )
		{
			// Steps run in order: the position is stored, subscribers may claim the move, the
			// tooltip manager sees the move before MousePositionChanged re-enables its timer, and
			// an unclaimed left drag then pans by the offset from the previous point.
			SetMapPosition( e );
			bool handled = false;

			if( MapMouseMoveEvent != null )
			{
				handled = MapMouseMoveEvent( e );
			}

			_toolTipManager.MapMouseMove( e );

			if( MousePositionChanged != null )
			{
				MousePositionChanged( this, e );
			}

			if( handled || e.Button != MouseButtons.Left || !_mouseDown )
				return;

			this._mouseMoved = true;
			// Previous minus current, so dragging right by 10 pixels passes x = -10.
			Pan( _mouseDownPosition.X - e.X, _mouseDownPosition.Y - e.Y );
			_mouseDownPosition = new Point( e.X, e.Y );
		}
		private void Map_MouseUp( object sender, MouseEventArgs e )
		{
			// A claimed release leaves _mouseDown set. A drag that moved ends through PanComplete,
			// which may fling; a press and release without movement triggers neither.
			bool handled = false;
			if( MapMouseUpEvent != null )
			{
				handled = MapMouseUpEvent( e );
			}
			if( handled || !_mouseDown )
				return;

			_mouseDown = false;
			{
				if( _mouseMoved && !_mouseDownPosition.IsEmpty )
				{
					PanComplete();
				}

				_mouseDownPosition = Point.Empty;
			}
		}

		private void SetMapPosition( MouseEventArgs e )
		{
			_mouseXY = new Point( e.X, e.Y );
			_mouseLocation = _mapEngine.ScreenToLatitudeLongitude( e.X, e.Y );
		}

		private bool _mouseDown = false;
		private bool _mouseMoved = false;
		private Point _mouseDownPosition;

		public event MapMouseDownHandler MapMouseDownEvent;
		public event MapMouseUpHandler MapMouseUpEvent;
		public event MapMouseMoveHandler MapMouseMoveEvent;
		public event EventHandler MousePositionChanged;

		/// <summary>
		/// Repaints and raises MapReloaded with a null sender, as Reload does.
		/// </summary>
		public void DynamicUpdate()
		{
			this.Invalidate();
			if( MapReloaded != null )
			{
				MapReloaded( null, EventArgs.Empty );
			}
		}
	}


	/// <summary>
	/// Shows a panel of entities near the mouse once the pointer rests for 500 ms, and hides it 500
	/// ms after movement or after the pointer leaves the map. Its painter, registered on the map's
	/// engine, holds two point sets: outlines of the hits, and the outline of the item under the
	/// pointer.
	/// </summary>
	public class MapToolTipManager
	{
		private readonly FlowLayoutPanel _toolTipLayout;
		private readonly AirspaceUnderMouseDynamicLayerPainter _airspaceUnderMouseDynamicLayerPainter;
		private readonly Map _map;
		private readonly Garvelin.Desktop.MapEngine.NewEngine.MapEngine _mapEngine;
		/// <summary>
		/// Fires only once per rest, because ShowTooltips disables it on each tick.
		/// </summary>
		private readonly Timer _mouseMoveTimer = new Timer { Interval = 500 };
		private readonly Timer _mouseLeaveTimer = new Timer { Interval = 500 };
		/// <summary>
		/// The last mouse coordinates, also used to place the panel one pixel below and right of
		/// the pointer.
		/// </summary>
		private int _lastX = -1;
		private int _lastY = -1;

		public MapToolTipManager( Map map )
		{
			_map = map;
			_toolTipLayout = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, BackColor = Color.Transparent, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, WrapContents = true };
			_toolTipLayout.Click += _toolTipLayout_Click;
			_mouseMoveTimer.Tick +=( sender, eventArgs) => ShowTooltips();

			_mouseLeaveTimer.Tick += ( sender, eventArgs ) => HideLayout();
			map.MousePositionChanged += ( sender, eventArgs ) => StartTooltipTimer();
			map.MouseLeave += ( sender, eventArgs ) => StartHideLayout();
			
			_mapEngine = map.MapEngine;
			_mapEngine.AddDynamicLayerPainter( _airspaceUnderMouseDynamicLayerPainter = new AirspaceUnderMouseDynamicLayerPainter() );
		}

		private void _toolTipLayout_Click( object sender, EventArgs e )
		{
			HideLayout();
		}

		private void StartHideLayout()
		{
			_mouseLeaveTimer.Start();
		}

		private void HideLayout()
		{
			_mouseLeaveTimer.Stop();
			_toolTipLayout.Visible = false;
		}

		private void LayoutClear()
		{
			// The removed items are disposed, so each showing releases the last one's window
			// handles and handlers.
			var items = new Control[_toolTipLayout.Controls.Count];
			_toolTipLayout.Controls.CopyTo( items, 0 );
			_toolTipLayout.Controls.Clear();
			foreach( var item in items )
				item.Dispose();
		}

		/// <summary>
		/// Every eighth item gets a flow break, so the top-down panel starts a new column after
		/// items 8, 16 and so on. Hovering an item makes its outline the highlighted point set.
		/// </summary>
		private void LayoutAdd<T>( string title, string message, VectorWrapper<T> wrappedEntity ) where T : IVectorDefinition
		{
			LayoutItem item = new LayoutItem { 
				Title = { Text = title }, 
				Message = { Text = message }, 
				Padding = new Padding( 1 ),
				Margin = new Padding( 1 ) 
			};

			item.Click += ( o, args ) =>HideLayout();
			item.Title.Click += ( o, args ) => HideLayout();
			item.Message.Click += ( o, args ) => HideLayout();
			item.MouseHover += ( obj, args ) =>
			{
				HighlightHighlightedAirspace( wrappedEntity.GetAllPoints() );
			};
			item.Title.MouseHover += ( obj, args ) =>
			{
				HighlightHighlightedAirspace( wrappedEntity.GetAllPoints() );
			};
			item.Message.MouseHover += ( obj, args ) =>
			{
				HighlightHighlightedAirspace( wrappedEntity.GetAllPoints() );
			};

			_toolTipLayout.Controls.Add( item );
			if( _toolTipLayout.Controls.Count % 8 == 0 )
				_toolTipLayout.SetFlowBreak( item, true );
		}

		/// <summary>
		/// Entities are listed as airfields, airspaces, navaids, then notams. Each
		/// HighlightAirspace call replaces the previous point set, so AirspacePoints ends with the
		/// last listed entity's outline.
		/// </summary>
		private void ShowTooltips()
		{
			_mouseMoveTimer.Enabled = false;
			if (ApplicationSettings.Current.GroundMode == OnOff.On)
				return;

			// Ground mode, tooltips switched off, an airspace renderer zoom level of 5 or below,
			// or a panel already showing all skip the lookup; an open panel stays as it is until
			// it is hidden.
			if( DisplaySettings.Current.ShowTooltips == OnOff.Off || VectorManager.Instance.GetRenderer<AirspaceDefinition>().ZoomLevel <= 5
				|| _toolTipLayout.Visible )
			{
				return;
			}

			this.LayoutClear();

			var airspaceEntities = VectorManager.Instance.GetEntitiesNearPointTooltip<AirspaceDefinition>( _map.MouseLocation );
			var notamEntities = VectorManager.Instance.GetEntitiesNearPointTooltip<NotamDefinition>( _map.MouseLocation );
			var airfieldEntities = VectorManager.Instance.GetEntitiesNearPointTooltip<AirfieldDefinition>( _map.MouseLocation );
			var navaidEntities = VectorManager.Instance.GetEntitiesNearPointTooltip<NavaidDefinition>( _map.MouseLocation );

			// Also potentially airfields.
			for( int i = 0; i < airfieldEntities.Count; ++i )
			{
				if( airfieldEntities[i] is VectorWrapper<AirfieldDefinition> )
				{
					var airField = (VectorWrapper<AirfieldDefinition>)airfieldEntities[i];

					LayoutAdd( airField.WrappedEntity.Name, airField.WrappedEntity.IcaoCode, airField );

					HighlightAirspace( airField.GetAllPoints() );
				}
			}

			// Airspaces hits.
			for( int i = 0; i < airspaceEntities.Count; ++i )
			{
				if( airspaceEntities[i] is VectorWrapper<AirspaceDefinition> )
				{
					var airspace = (VectorWrapper<AirspaceDefinition>)airspaceEntities[i];

					//find the geographic points of each airspace				
					LayoutAdd( string.Format( "({0}) {1}", airspace.WrappedEntity.Class.ToString(),
						airspace.WrappedEntity.Name),
						airspace.WrappedEntity.Description, 
						airspace );
					HighlightAirspace( airspace.GetAllPoints() );
				}
			}

			// Navaids hits.
			for( var i = 0; i < navaidEntities.Count; ++i )
			{
				if( navaidEntities[i] is VectorWrapper<NavaidDefinition> )
				{
					var navaid = (VectorWrapper<NavaidDefinition>)navaidEntities[i];

					LayoutAdd( string.Format( "({0}) {1}", navaid.WrappedEntity.NavaidType, navaid.WrappedEntity.Name),
						string.Empty, 
						navaid  );
					HighlightAirspace( navaid.GetAllPoints() );
				}
			}

			for( int i = 0; i < notamEntities.Count; ++i )
			{
				if( notamEntities[i] is VectorWrapper<NotamDefinition> )
				{
					var notam = (VectorWrapper<NotamDefinition>)notamEntities[i];

					LayoutAdd( notam.WrappedEntity.NotamId, notam.WrappedEntity.GetDescription(), notam );
					HighlightAirspace( notam.GetAllPoints() );
				}
			}

			_toolTipLayout.Top = _lastY + 1;
			_toolTipLayout.Left = _lastX + 1;

			// The panel is added to the map once and reused afterwards.
			if( !_map.Controls.Contains( _toolTipLayout ) )
				_map.Controls.Add( _toolTipLayout );

			_toolTipLayout.Visible = true;
		}

		public void HighlightAirspace( List<Location> points )
		{
			_airspaceUnderMouseDynamicLayerPainter.AirspacePoints = points;
			_mapEngine.RefreshDynamicLayer();
		}

		public void HighlightHighlightedAirspace( List<Location> points )
		{
			_airspaceUnderMouseDynamicLayerPainter.HighlightedPoints = points;
			_mapEngine.RefreshDynamicLayer();
		}

		private void StartTooltipTimer()
		{
			_mouseMoveTimer.Enabled = true;
		}

		/// <summary>
		/// Called from Map_MouseMove just before MousePositionChanged re-enables the show timer.
		/// When both coordinates changed and the timer was running, switching it off here and on
		/// again there restarts the 500 ms count, and the hide timer starts as well.
		/// </summary>
		public void MapMouseMove( MouseEventArgs e )
		{
			if( _lastX != e.X && _lastY != e.Y )
			{
				if( _mouseMoveTimer.Enabled )
				{
					_mouseMoveTimer.Enabled = false;
					StartHideLayout();
				}
			}
			_lastX = e.X;
			_lastY = e.Y;
			// Clears both point sets; no layer refresh is requested here.
			_airspaceUnderMouseDynamicLayerPainter.HighlightedPoints = this._airspaceUnderMouseDynamicLayerPainter.AirspacePoints = null;
		}
	}
}
