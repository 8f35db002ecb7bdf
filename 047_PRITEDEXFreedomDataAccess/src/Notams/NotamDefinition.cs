/*
 * Holds one NOTAM as a vector entity and decides how it is drawn. GetStyleId picks a style id from
 * the start of Code and from words in Description, checking ShouldDisplayAsIconOnly first and
 * letting a transit match override any earlier choice. ToNotam turns a stored wrapper, which holds
 * this struct plus its points, back into the domain NOTAM. NotamDriver converts the struct to and
 * from bytes.
 */
using System;
using PRITEDEX.Freedom.Domain;
using Garvelin.Components.Common;
using Garvelin.Vector;
using Garvelin.Vector.Domain;

namespace PRITEDEX.Freedom.DataAccess.Notams
{
    [Serializable]
    public struct NotamDefinition : IVectorDefinition
    {
        public int Id;
        public NOTAMSeries Series;
        public int Number;
        public byte Year;
        public NOTAMType Type;
        public NOTAMTraffic Traffic;
        public NOTAMPurpose Purpose;
        public NOTAMScope Scope;
        public DateTime From;
        public DateTime To;
        public Distance Top;
        public Distance Bottom;
        public bool Read;
        public NOTAMSeries CancelSeries;
        public int? CancelNumber;
        public byte? CancelYear;
        public int Radius;
        public string NOF;
        public string NotamId;
        public string FIR;
        public string Code;
        public string Location;
        public string Description;
        public NotamCentreIcon? CentreIcon;

        public EnumWrapper GetStyleMappings()
        {
            return new EnumWrapper(typeof(NotamType), false);
        }

        public ResourceIndex PointsIndex { get; set; }

        /// <summary>
        /// Joins the Series name and Number with no separator, e.g. series A with number 123 gives
        /// "A123".
        /// </summary>
        public string GetDescription()
        {
            return string.Format("{0}{1}", Series, Number);
        }

        public string GetSearchTerms()
        {
            return NotamId;
        }

        /// <summary>
        /// Code and Description must be non-null, as both are read unchecked. Upper-casing makes
        /// the DEACTIVATED test case-blind. The transit test runs last and wins over every other
        /// branch: a Code starting RD whose description mentions formation transit returns
        /// TransitV2, not Danger.
        /// </summary>
        public int GetStyleId()
        {
            var styleId = (int)NotamQcodeStyle.Default;
            if (ShouldDisplayAsIconOnly())
            {
                styleId = (int)NotamQcodeStyle.TransparentV2;
            }
            else if (Code.StartsWith("RD"))
            {
                styleId = (int)NotamQcodeStyle.Danger;
                if (Description.ToUpper().Contains("DEACTIVATED"))
                {
                    styleId = (int) NotamQcodeStyle.DangerDeactivated;
                }
            }
            if (Code == "WVLW" || Description.ToUpper().Contains("FORMATION TRANSIT"))
            {
                styleId = (int) NotamQcodeStyle.TransitV2;
            }
            return styleId;
        }

        /// <summary>
        /// True for a Code starting OB, WC, WO or WZ, for WH with "firework" in Description, or for
        /// "laser" anywhere in Description; the text tests are lower-cased, so case does not
        /// matter.
        /// </summary>
        private bool ShouldDisplayAsIconOnly()
        {
            bool isResultIconOnly = false;
            if (Code.StartsWith("OB") || // Obstruction
                 Code.StartsWith("WC") ||
                 (Code.StartsWith("WH") && Description.ToLower().Contains("firework")) || // Fireworks
                 Code.StartsWith("WO") ||
                 Code.StartsWith("WZ") || 
                 Description.ToLower().Contains("laser"))
            {
                isResultIconOnly = true;
            }
            return isResultIconOnly;
        }

        public enum NotamType
        {
            Default=0
        }

        /// <summary>
        /// Determines the icon and/or colour that the NOTAM should be drawn with on the map.
        /// </summary>
        public enum NotamQcodeStyle
        {
            /// <summary>
            /// Members count up from 100, so Danger is 102 and TransparentV2 is 106; GetStyleId
            /// hands these out as ints, so inserting or reordering members changes the ids.
            /// </summary>
            Default = 100,
            Transparent,
            Danger,
            TransitLine,
            DangerDeactivated,
            TransitV2,
            TransparentV2
        }

        public Drawing.RectangleF ShapeExtent { get; set; }

        public VectorText[] TextResources
        {
            get { return null; }
        }

        public int TextPriority
        {
            get { return 1; }
        }

        /// <summary>
        /// Every wrapper point becomes an AirspacePoint tagged with the NOTAM's Id, keeping its
        /// latitude, longitude and order, with fixed values for the remaining arguments.
        /// </summary>
        public static INOTAM ToNotam(VectorWrapper<NotamDefinition> wrapper)
        {
            NotamDefinition notam = wrapper.WrappedEntity;
            var locations = wrapper.GetAllPoints();
            var airspacePoints = new System.Collections.Generic.List<IAirspacePoint>(locations.Count);
            foreach (var loc in locations)
            {
                airspacePoints.Add(new AirspacePoint(notam.Id, loc.Latitude, loc.Longitude,0, Bearing.Zero, Bearing.Zero, 'G'));
            }
            return new NOTAM(notam.Id,notam.NOF, notam.Series,notam.Number,notam.Year,notam.Type,notam.FIR,notam.Code,
                             notam.Traffic,notam.Purpose,notam.Scope,notam.Location,notam.From,notam.To,notam.Bottom,
                             notam.Top,notam.Description,notam.Read,airspacePoints,notam.CancelSeries,notam.CancelNumber,notam.CancelYear);
        }
    }
}
