/*
 * Draws tracked peers on the map: their fading location trails, heading-aware icons and
 * deconflicted text labels. Draw filters the PeerTracker snapshot down to peers that are enabled,
 * not the ThunderCloud user and near the canvas, and builds label data for those whose labels are
 * on. It then calls DrawItems twice: a background pass for trails and labels, and a foreground
 * pass for icons and obsolete grey dots. Vehicle icons come from PeerImageCache, which loads,
 * tints and resizes bundle images keyed by image name plus a two-digit colour index and keeps each
 * one after its first successful load.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using CoreGraphics;
using CoreText;
using Foundation;
using UIKit;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Service;
using PRITEDEX.Freedom.Settings;
using Garvelin.Charts.Management;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Core;
using Garvelin.iOS.Core;
using Garvelin.iOS.UI;
using Garvelin.OSX.Graphics;
using Garvelin.Desktop.Common;

namespace Garvelin.iOS.MapEngine
{
  /// <summary>
  /// Peer tracker layer painter
  /// </summary>
  public class PeerDynamicLayerPainter : IDynamicLayerPainter
  {
    #region private constants
    // The speed below, in meters per second, found to be the lowest "moving" speed that was reported 
    // when a peer was stationary.
    private const float MIN_DISPLAY_SPEED_MPS = 0.44704f; // = 1 mph
    #endregion
    #region private member data
    /// <summary>
    /// The used peer tracker being observed
    /// </summary>
    private readonly PeerTracker _peerTracker;


    // These need to be update by view to support "no rotate image"? 
    private readonly UIImage _garvelinPeerIcon;
    private readonly UIImage _sierraPeerIcon;
    private readonly UIImage _directionIcon;
    private readonly UIImage _sierraDirectionIcon;
    private readonly UIImage _garvelinTrackerAppIcon;
    /// <summary>
    /// One tinted copy of PeerIcon.png per tracker colour, indexed by colour index; used when a
    /// peer has no vehicle icon.
    /// </summary>
    private readonly UIImage[] _colouredIcons;

    /// <summary>
    /// Entries are only added, never removed, so each icon key is loaded once and kept for the
    /// painter's lifetime.
    /// </summary>
    private PeerImageCache _imageCache = new PeerImageCache();

    private CTFont _labelFont;

    /// <summary>
    /// Its result goes straight to RotateCTM for NoRotate vehicle icons, so it is treated as
    /// radians.
    /// </summary>
    private Func<float> GetMapRotation;

    #endregion
    #region constructor
    /// <summary>
    /// Constructor
    /// </summary>
    public PeerDynamicLayerPainter(PeerTracker peerTracker, Func<float> getMapRotation)
    {
      _peerTracker = peerTracker;
      // A function is passed so that rotation values stay up to date.
      GetMapRotation = getMapRotation;

      _garvelinPeerIcon = UIImage.FromBundle(Path.Combine("Images", "GarvelinTracker.png"));
      _sierraPeerIcon = UIImage.FromBundle(Path.Combine("Images", "SierraTracker.png"));
      _directionIcon = UIImage.FromBundle(Path.Combine("Images", "cashdirectionicon.png"));
      _sierraDirectionIcon = UIImage.FromBundle(Path.Combine("Images", "sierradirectionicon.png"));
      _garvelinTrackerAppIcon = UIImage.FromBundle(Path.Combine("Images", "garvelinTrackerApp.png"));


      // Create coloured icons
      _colouredIcons = new UIImage[TrackerColourManager.Instance.Colours.Count];
      // The loop fills the array in the colour collection's enumeration order, so entry i matches
      // the i-th colour; the source image's scale is passed along to ColourMatrix.
      int index = 0;
      foreach (var colour in TrackerColourManager.Instance.Colours)
      {
        var icon = UIImage.FromFile(Path.Combine("Images", "PeerIcon.png"));
        _colouredIcons[index++] = ImageUtilities.ColourMatrix(icon.CGImage, colour.Rf, colour.Gf, colour.Bf, (float)icon.CurrentScale);
      }

      _labelFont = FontCache.GetDefaultFont(14);

      // Scheduled timer to remove old obsolete peers
      if (_peerTracker != null)
        NSTimer.CreateRepeatingScheduledTimer(600, timer => _peerTracker.RemoveExpiredPeers());
    }
    #endregion

    /// <summary>
    /// Draws th peers
    /// </summary>
    /// <param name="context">The context to draw to</param>
    /// <param name="drawRect">The draw rect</param>
    /// <param name="coordinateConvertor">The coordinate convertor</param>
    public void Draw(CGContext context, RectangleF drawRect, AreaCoordinateConvertor coordinateConvertor)
    {
      // Nothing is drawn below this converter scale, nor when the hide setting is on.
      if (coordinateConvertor.Scale < 2.5e-05f)
        return;

      if (SettingsManager.HidePeerTrackingOnMap)
        return;

      var peers = _peerTracker.GetSnapshot();

      // The first loop keeps only peers whose tracking filter is on, who are not the ThunderCloud
      // user, who have at least one stored location and whose first stored location passes the
      // on-canvas test with 100 as its margin.
      var peersToDraw = new List<TrackedPeerInfo>();
      for (int i = 0; i < peers.Count; i++)
      {
        var tpi = peers[i];

        // Skip USER TRACKING OFF
        if (!UserTrackingFilter.Instance.GetFilter(tpi.Id))
          continue;

        // Skip the ThunderCloud user
        if (tpi.Id == SettingsManager.ThunderCloudUserId)
          continue;

        // Don't draw off screen items
        var locations = tpi.GetLocationsSnapshot();
        if (locations.Count == 0)
          continue;

        // The on-canvas test uses the first entry of the location history, while icons and labels
        // are placed at tpi.Location.
        var locToConvert = locations[0];
        PointF screenPoint = coordinateConvertor.ToCanvasCoordinate(locToConvert);

        if (coordinateConvertor.IsPointOnCanvas(screenPoint, 100))
          peersToDraw.Add(tpi);
      }

      // Labels are built only for peers that pass the inactive-user setting and whose label filter
      // is on; their order follows peersToDraw, which sets the deconfliction priority later.
      var textItemsToDraw = new List<TextDrawData>(peersToDraw.Count);

      // Start building text
      for (int i = 0; i < peersToDraw.Count; i++)
      {
        var tpi = peersToDraw[i];

        if (!SettingsManager.ShowInactiveUsers && tpi.IsObsolete)
          continue;
        if (UserTrackingLabelFilter.Instance.GetFilter(tpi.Id))
        {
          // Altitude is shown only when it is non-zero and the peer is neither a Garvelin nor a
          // Sierra tracker.
          bool showAltitude = tpi.Location.AltitudeMetres != 0.0 && !(tpi is GarvelinTrackerPeerInfo || tpi is SierraTrackerPeerInfo);

          // Tracker peers with a non-empty DisplayName use it in place of AliasOrUsername.
          string aliasOrUsername = tpi.AliasOrUsername;
          // For UpTime users, we display DisplayName rather than AliasOrUsername since DisplayName might include the comrade name
          if (tpi is TrackerTrackedPeerInfo)
          {
            var tPeer = tpi as TrackerTrackedPeerInfo;
            if (!string.IsNullOrEmpty(tPeer.DisplayName))
              aliasOrUsername = tPeer.DisplayName;
          }

          // Measure the text bounds
          var bounds = CoreGraphicsHelper.MeasureString(context, _labelFont, aliasOrUsername);
          var size = bounds.Size;
          // Each line is the measured name height plus 4 of padding. The speed line's height is
          // always added, even with no speed string, and altitude adds a third line; a 16-high
          // name gives 20, then 40, then 60 with altitude.
          size.Height += 4; // padding
          var defaultHeightPlusPadding = size.Height;

          // Speed
          string speedString = null;
          // Speed is shown only above the 1 mph threshold, with no decimals, in the user's
          // airspeed unit; the box widens to the longer of the name and speed strings.
          if (tpi.Speed.MetresPerSecond > MIN_DISPLAY_SPEED_MPS)
          {
            speedString = string.Format("{0:0} {1}", tpi.Speed.GetValue(UnitSettings.Current.AirspeedUnit), Vocab.GetEnumText(UnitSettings.Current.AirspeedUnit, true));
            var speedBounds = CoreGraphicsHelper.MeasureString(context, _labelFont, speedString);
            size.Width = (nfloat)Math.Max((double)size.Width, speedBounds.Width);
          }
          size.Height += defaultHeightPlusPadding;

          // Altitude (only applied if Altitude is non-zero)
          string altitudeString = null;
          if (showAltitude)
          {
            altitudeString = string.Format("{0:0} {1}", tpi.Location.AltitudeDistance.GetValue(UnitSettings.Current.AltitudeUnit),
            Vocab.GetEnumText(UnitSettings.Current.AltitudeUnit, true));
            size.Height += defaultHeightPlusPadding;
            var height2Bounds = CoreGraphicsHelper.MeasureString(context, _labelFont, altitudeString);
            size.Width = (nfloat)Math.Max((double)size.Width, height2Bounds.Width);
          }

          var point = coordinateConvertor.ToCanvasCoordinate(tpi.Location);

          // The list always holds the name and speed (speed may be null); altitude is appended
          // only for non-tracker peers and may also be null. Obsolete peers pass false as the last
          // TextDrawData argument.
          var textItems = new List<string>();
          textItems.Add(aliasOrUsername);
          textItems.Add(speedString);
          if (!tpi.IsTracker)
            textItems.Add(altitudeString);
          var textItem = new TextDrawData(textItems, point, context, _labelFont, !tpi.IsObsolete);
          textItemsToDraw.Add(textItem);
        }
      }


      // Draw peer shapes
      context.SetTextDrawingMode(CGTextDrawingMode.Fill);
      DrawItems(context, coordinateConvertor, peersToDraw, textItemsToDraw, true);
      DrawItems(context, coordinateConvertor, peersToDraw, textItemsToDraw, false);
    }

    /// <summary>
    /// Do the actual drawing of markers, on a second pass to avoid stomping
    /// on one another...
    /// </summary>
    /// <param name="context"></param>
    /// <param name="coordinateConvertor"></param>
    /// <param name="peers"></param>
    /// <param name="textItemsToDraw"></param>
    /// <param name="drawBackground"></param>
    private void DrawItems(CGContext context, AreaCoordinateConvertor coordinateConvertor, IList<TrackedPeerInfo> peers, List<TextDrawData> textItemsToDraw, bool drawBackground)
    {
      // Opaque blue is the default fill before any per-peer colour is set.
      context.SetFillColor(0, 0, 1.0f, 1.0f);

      List<PointF> screenPoints = new List<PointF>(peers.Count);
      if (drawBackground)
      {
        foreach (var peer in peers)
        {
          var locToConvert = peer.Location;
          PointF screenPoint = coordinateConvertor.ToCanvasCoordinate(locToConvert);
          screenPoints.Add(screenPoint);
        }
      }
      // Peers hidden by the inactive-user setting are skipped in both passes, matching the label
      // filter in Draw.
      for (int i = 0; i < peers.Count; i++)
      {
        TrackedPeerInfo tpi = peers[i];

        if (!SettingsManager.ShowInactiveUsers && tpi.IsObsolete)
          continue;
        // Obsolete peers get no trail or icon; DrawObsoletePeer draws their grey dot in the
        // foreground pass.
        if (tpi.IsObsolete)
          DrawObsoletePeer(context, coordinateConvertor, tpi, drawBackground);
        else
        {
          if (drawBackground)
          {
            // Draw location history
            var locations = tpi.GetLocationsSnapshot();
            if (locations.Count == 0)
              continue;

            float rateOfFading = 1.0F;
            // The trail runs from the last history entry down to index 1, so entry 0 gets no dot.
            // Alpha is 1/(j*1.25): j=1 gives 0.8, j=2 gives 0.4 and j=4 gives 0.2.
            for (int j = locations.Count - 1; j > 0; j--)
            {
              if (tpi is GarvelinTrackerPeerInfo)
              	context.SetFillColor(1F, 0.25F, 0.15F, 1.0F / (j * 1.25F));

              else if (tpi is SierraTrackerPeerInfo)
              	context.SetFillColor(0.51F, 0.25F, 1F, 1.0F / (j * 1.25F));

              else if (TrackerColourManager.Instance.ContainsIndex(tpi.ColourIndex))
              {
                float alphaFade = 1f;
                // With vehicle icons on, coloured trails use 0.75 as base alpha, shrink faster and
                // leave the last entry fully transparent; with 5 locations, j=4 has alpha 0 and
                // j=3 has 0.75/3.75 = 0.2.
                if (DisplaySettings.Current.ShowPeerVehicleIcons == OnOff.On)
                {
                	alphaFade = .75f;
                	rateOfFading = 1.5f;
                  if ( j == locations.Count - 1 )
                  {
                    alphaFade = 0;
                  }
                }
                TrackerColour col = TrackerColourManager.Instance.GetColour(tpi.ColourIndex);
                context.SetFillColor(col.Rf, col.Gf, col.Bf, alphaFade / (j * 1.25F));
              }
              else
                context.SetFillColor(0.15F, 0.25F, 1F, 1.0F / (j * 1.25F));

              PointF screenPoint = coordinateConvertor.ToCanvasCoordinate(locations[j]);
              if (coordinateConvertor.IsPointOnCanvas(screenPoint, 100))
              {
                // Rate of fading
                var size = ((10F - j)) / rateOfFading;
                var posX = screenPoint.X - size;
                var posY = screenPoint.Y - size;
                context.FillEllipseInRect(new RectangleF(posX, posY, (size * 2.0F), (size * 2.0F)));
              }
            }
          }

          // Save and restore bracket DrawItem because it translates and rotates the CTM; without
          // the restore the next peer would be drawn relative to this one. The finally restores
          // even when DrawItem rethrows.
          var screenPointCG = (CGPoint)coordinateConvertor.ToCanvasCoordinate(tpi.Location);

          context.SaveState();
          try
          {
            DrawItem(context, coordinateConvertor, drawBackground, tpi, screenPointCG);
          }
          finally
          {
            context.RestoreState();
          }
        }
      }


      // The first label keeps its rectangle; each later one is moved away from the peer points and
      // from every rectangle placed before it, so earlier labels keep their spots.
      if (drawBackground && textItemsToDraw.Count > 0)
      {
        // Deconflict text

        List<TextDrawData> deconflictedItems = new List<TextDrawData>(textItemsToDraw.Count);
        List<RectangleF> deconflictedRects = new List<RectangleF>(textItemsToDraw.Count);
        deconflictedItems.Add(textItemsToDraw[0]);
        deconflictedRects.Add(textItemsToDraw[0].Rect);
        for (int i = 1; i < textItemsToDraw.Count; i++)
        {
          var item = textItemsToDraw[i];
          item.Rect = DeconflictionManager.DeconflictRectangle(item.Rect, item.CentrePoint, screenPoints, deconflictedRects);
          deconflictedItems.Add(item);
          deconflictedRects.Add(item.Rect);
        }

        // Draw shape and border
        for (int i = 0; i < deconflictedItems.Count; i++)
        {
          // Every label background and border is drawn before any text, so no box covers another
          // label's text.
          deconflictedItems[i].Draw(context, _labelFont, coordinateConvertor.RotationRadians, true);
        }

        // Draw text
        for (int i = 0; i < deconflictedItems.Count; i++)
        {
          deconflictedItems[i].Draw(context, _labelFont, coordinateConvertor.RotationRadians, false);
        }
      }
    }

    /// <summary>
    /// In the background pass this draws nothing. In the foreground pass it translates the CTM to
    /// screenPoint and draws a centred icon there, leaving the CTM changed for the caller to
    /// restore.
    /// </summary>
    private void DrawItem(CGContext context, AreaCoordinateConvertor coordinateConvertor, bool drawBackground, TrackedPeerInfo tpi, CGPoint screenPoint)
    {
      if (tpi is GarvelinTrackerPeerInfo)
      {
        if (!drawBackground)
        {
          // For Garvelin and Sierra trackers the body icon is drawn before rotating, so only the
          // direction icon turns with the heading.
          context.TranslateCTM(screenPoint.X, screenPoint.Y);

          _garvelinPeerIcon.Draw(new CGPoint(_garvelinPeerIcon.Size.Width / -2.0F, _garvelinPeerIcon.Size.Height / -2.0F));
          context.RotateCTM((float)CalculationService.ToRadians(tpi.Heading));
          _directionIcon.Draw(new CGPoint(_directionIcon.Size.Width / -2.0F, _directionIcon.Size.Height / -2.0F));
        }
      }
      else if (tpi is SierraTrackerPeerInfo)
      {
        if (!drawBackground)
        {
          context.TranslateCTM(screenPoint.X, screenPoint.Y);

          _sierraPeerIcon.Draw(new CGPoint(_garvelinPeerIcon.Size.Width / -2.0F, _garvelinPeerIcon.Size.Height / -2.0F));
          context.RotateCTM((float)CalculationService.ToRadians(tpi.Heading));
          _sierraDirectionIcon.Draw(new CGPoint(_directionIcon.Size.Width / -2.0F, _directionIcon.Size.Height / -2.0F));
        }
      }
      else
      {
        if (!drawBackground)
        {
          try
          {
            context.TranslateCTM(screenPoint.X, screenPoint.Y);

            UIImage img = null;
            PeerImageData peerImageData = null;

            // The vehicle icon key is the image name plus the colour index as two digits, e.g.
            // colour 4 appends "04". A failed load leaves Image null, and the coloured icon is
            // used instead.
            if (PRITEDEX.Freedom.Settings.DisplaySettings.Current.ShowPeerVehicleIcons == OnOff.On && tpi.ImageName != null && tpi.ImageName.Length > 0)
            {
              peerImageData = _imageCache.GetImage(tpi.ImageName + tpi.ColourIndex.ToString("D2"));
              img = peerImageData.Image;
            }
            if (img == null)
              img = _colouredIcons[tpi.ColourIndex >= _colouredIcons.Length ? 0 : tpi.ColourIndex];
            // Tracker peers always get the tracker app icon, whatever was chosen above;
            // peerImageData still decides the rotation.
            if (tpi.IsTracker) img = _garvelinTrackerAppIcon;

            // Azimuthal rotation of point towards zero is compensated for when draw is called.
            if (peerImageData == null || !peerImageData.NoRotate)
            {
              // Icons that rotate turn with the peer's heading, converted to radians.
              context.RotateCTM((float)CalculationService.ToRadians(tpi.Heading));
            }
            else
            {
              // NoRotate icons follow only the map rotation, when it is non-zero, and show heading
              // through the marker drawn below.
              if (Math.Abs(GetMapRotation()) > Double.Epsilon)
                context.RotateCTM(GetMapRotation());
            }
            img.Draw(new CGPoint(img.Size.Width / -2.0F, img.Size.Height / -2.0F));

            // NoRotate icons get a separate direction marker in the peer's colour, since the icon
            // itself shows no heading.
            if (img != null && peerImageData != null && peerImageData.NoRotate)
            {
              var c = TrackerColourManager.Instance.GetColour(tpi.ColourIndex);
              DrawMarkerDirection(context, img.Size.Width, img.Size.Height, (nfloat)tpi.Heading, c);
            }
          }
          catch (Exception ex)
          {
            // Logs the heading in degrees and radians, then rethrows, so the RestoreState in
            // DrawItems still runs.
            Logging.Instance.LogInformation("RotateCTM failed. ");
            Logging.Instance.LogInformation("Heading is {0}", tpi.Heading);
            Logging.Instance.LogInformation("Radian heading is {0}", CalculationService.ToRadians(tpi.Heading));
            Logging.Instance.LogError("Exception is", ex);
            throw;
          }
        }
      }
    }

    /// <summary>
    /// Fills and then strokes one direction path: a fill in the tracker colour under a bevel-joined
    /// black outline 2 wide. The path is added twice because filling consumes the current path. dir
    /// is in degrees and is converted to radians for the rotation, and save and restore keep that
    /// rotation from reaching the caller.
    /// </summary>
    public void DrawMarkerDirection(CGContext ctx, nfloat width, nfloat height, nfloat dir, TrackerColour color)
    {
      using (CGPath path = ImageUtilities.GetIconDirectionIndicatorPath(width, height, dir))
      {
        ctx.SaveState();
        using (UIColor strokeColor = new UIColor((nfloat)color.Rf, (nfloat)color.Gf, (nfloat)color.Bf, 1.0f))
        {
          ctx.SetLineJoin(CGLineJoin.Bevel);
          ctx.SetFillColor(strokeColor.CGColor);
          ctx.SetStrokeColor(UIColor.Black.CGColor);
          ctx.SetLineWidth(2);
          ctx.RotateCTM((float)CalculationService.ToRadians(dir));
          ctx.AddPath(path);
          ctx.FillPath();
          ctx.AddPath(path);
          ctx.StrokePath();
        }
        ctx.RestoreState();
      }
    }
    /// <summary>
    /// Fills a circle whose radius is the distance the peer could cover since its last update at
    /// its current speed, only while that time is under 60 times the CircleOfUncertainty setting;
    /// 30 s at 10 m/s gives 300 m.
    /// </summary>
    private void DrawCircleOfUncertainty(CGContext ctx, AreaCoordinateConvertor coordinateConvertor, TrackedPeerInfo tpi, CGColor colour)
    {
      float durationSeconds = (float)(DateTime.Now - tpi.LastUpdateTime).TotalSeconds;
      if (durationSeconds < 60 * SettingsManager.CircleOfUncertainty)
      {
        // Simple distance / time + draw fixed scale circle
        float distance = durationSeconds * tpi.Speed.MetresPerSecond;
        var screenRect = GetScreenBoundsFromRadius(coordinateConvertor, tpi.LastLocation, distance);
        ctx.SetFillColor(colour.Components);
        ctx.FillEllipseInRect(screenRect);
      }
    }

    /// <summary>
    /// Acts only when the last location passes the on-canvas test; the foreground pass then draws a
    /// 16-pixel grey dot at 0.7 alpha centred there.
    /// </summary>
    private void DrawObsoletePeer(CGContext ctx, AreaCoordinateConvertor coordinateConvertor, TrackedPeerInfo tpi, bool drawTrail)
    {
      //--obsolete icon drawing should correspond to online status, based on right click option. 
      var locToConvert = tpi.LastLocation;
      PointF screenPoint = coordinateConvertor.ToCanvasCoordinate(locToConvert);

      if (!coordinateConvertor.IsPointOnCanvas(screenPoint, 100))
        return;

      if (!drawTrail)
      {
        // Grey dot
        ctx.SetFillColor(0.5F, 0.5F, 0.5F, 0.7F);
        ctx.FillEllipseInRect(new RectangleF(screenPoint.X - 8, screenPoint.Y - 8, 16, 16));
      }
      else
      {
        if (SettingsManager.CubicMode)
        {
        }
      }
    }

    /// <summary>
    /// halfSide is r·√2, the centre-to-corner distance of a square with half-width r; stepping that
    /// far at 315° and 135° gives its north-west and south-east corners. For r = 100 m that is
    /// about 141.4 m. The rectangle spans from the first corner's screen point to the second's.
    /// </summary>
    private CGRect GetScreenBoundsFromRadius(AreaCoordinateConvertor coordinateConvertor, Location location, float radius)
    {
      // Works out the bounds of a square with a circle circumferenced within that square
      Distance halfSide = new Distance((float)Math.Sqrt((radius * radius) * 2), DistanceUnit.Metres);
      Location northWest = CalculationService.PointAtBearingFrom(location, new Bearing(315, BearingUnit.Degrees), halfSide);
      Location southEast = CalculationService.PointAtBearingFrom(location, new Bearing(135, BearingUnit.Degrees), halfSide);

      CGPoint screenPoint1 = (CGPoint)coordinateConvertor.ToCanvasCoordinate(northWest);
      CGPoint screenPoint2 = (CGPoint)coordinateConvertor.ToCanvasCoordinate(southEast);
      return new CGRect(screenPoint1, new CGSize(screenPoint2.X - screenPoint1.X, screenPoint2.Y - screenPoint1.Y));
    
    }

    /// <summary>
    /// Defines whether a layer painter should be hidden when zoomed out - e.g. looking at REST or TrialsManager
    /// </summary>
    public bool HideWhenZoomedOut
    {
      // False, so this layer is not hidden by the zoomed-out rule; Draw applies its own scale
      // limit.
      get
      {
        return false;
      }
    }
  }

  /// <summary>
  /// Maps icon keys to loaded vehicle images; each key ends in a two-digit colour index.
  /// </summary>
  public class PeerImageCache
  {
    private Dictionary<string, PeerImageData> _cache = new Dictionary<string, PeerImageData>();

    /// <summary>
    /// The first entry for a name wins; later adds for that name are ignored.
    /// </summary>
    public void AddImage(string name, PeerImageData img)
    {
      if (!_cache.ContainsKey(name))
        _cache.Add(name, img);
    }

    public PeerImageData GetImage(string keyName)
    {
      if (_cache.ContainsKey(keyName))
        return _cache[keyName];

      /*
      //decode keyname to get colour index
      Thus, the icon name and colour index can be extract from the image name...
      Example names: "c7-04.png"  "c7-04.notint" or "cubic-01.png" "cubic-01.notint" 
      */
      if (keyName.Length < 3)
        return null;
      // The last two characters are the colour index and the rest is the base name: key "abc07"
      // gives index 7, "abc.png" and "abc.notint". Keys shorter than 3 characters or with a
      // non-numeric suffix return null.
      var indexString = keyName.Substring(keyName.Length - 2);
      var baseImageName = keyName.Substring(0, keyName.Length - 2) + ".png";
      var baseImageNoTintName = keyName.Substring(0, keyName.Length - 2) + ".notint";   // same base name as the .png, with the .notint extension
      if (!int.TryParse(indexString, out int index))
        return null;

      TrackerColour col = TrackerColourManager.Instance.GetColour(index);
      string imgPath = System.IO.Path.Combine("Images", "AircraftIcons", baseImageName);
      string noTintImgPath = System.IO.Path.Combine("Images", "AircraftIcons", baseImageNoTintName);
      // An image is tinted unless a matching .notint file exists in the bundle's resource folder;
      // untinted images are also marked NoRotate.
      bool tintImage = (!System.IO.File.Exists(System.IO.Path.Combine(Foundation.NSBundle.MainBundle.ResourcePath, noTintImgPath)));

      UIImage img = null;
      var peerImageData = new PeerImageData();
      // Each icon is tinted with the colour for its index when tinting applies, then resized to 48
      // by 48 before caching.
      try
      {//! imgPath must be relative to resources folder e.g. Resource/Images/AircraftIcons/c7-04.png
        img = UIImage.FromFile(imgPath);

        if (tintImage)
          img = ImageUtilities.ColourMatrix(img.CGImage, col.Rf, col.Gf, col.Bf, 1f);  // NOT cubic-04.notint.png, apply tint          

        img = ImageUtilities.Resize(img, false, 48f, 48f); //- set to 72.0f for bigger icon sizes. We don't know right now.
        peerImageData.Image = img;
        peerImageData.NoTint = !tintImage;
        peerImageData.NoRotate = !tintImage;//--for fixed images AKA cubic4a.notint etc (NO tint & No rotation - stationary "cubic" icon appears at 0 degrees.)
        AddImage(keyName, peerImageData);
      }
      catch (Exception ex)
      {
        Logging.Instance.LogError("Failed to load image for cache '" + keyName + "'", ex.Message);
      }

      // After a load failure the returned data has a null Image and is not cached, so the next
      // call for that key tries loading again.
      return peerImageData;
    }
  }
  /// <summary>
  /// Holds the image plus the flags GetImage sets from the .notint check; NoRotate switches
  /// DrawItem to map rotation with a separate direction marker.
  /// </summary>
  public class PeerImageData
  {
    public UIImage Image { get; set; }
    public bool NoTint { get; set; }
    public bool NoRotate { get; set; }
    public PeerImageData()
    {
      Image = null;
    }
  }
}
