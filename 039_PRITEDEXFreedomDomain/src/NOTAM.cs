using System;
using System.Collections.Generic;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Domain
{
    /// <summary>
    /// This class represents a NOTAM
    /// </summary>
    public class NOTAM : INOTAM
    {
        /// <summary>
        /// NOTAM id
        /// </summary>
        private readonly int _id;
        /// <summary>
        /// NOF from which this NOTAM was published
        /// </summary>
        private readonly string _nof;
        /// <summary>
        /// Series
        /// </summary>
        private readonly NOTAMSeries _series;
        /// <summary>
        /// NOTAM number
        /// </summary>
        private readonly int _number;
        /// <summary>
        /// NOTAM year
        /// </summary>
        private readonly byte _year;
        /// <summary>
        /// NOTAM Type
        /// </summary>
        private readonly NOTAMType _type;
        /// <summary>
        /// FIR identifier this NOTAM applies to
        /// </summary>
        private readonly string _fir;
        /// <summary>
        /// NOTAM Parameter for the NOTAM, resolved from FIR/NOTAM code combination
        /// </summary>
        private readonly string _code;
        /// <summary>
        /// NOTAM Traffic
        /// </summary>
        private readonly NOTAMTraffic _traffic;
        /// <summary>
        /// NOTAM Purpose
        /// </summary>
        private readonly NOTAMPurpose _purpose;
        /// <summary>
        /// NOTAM Scope
        /// </summary>
        private readonly NOTAMScope _scope;
        /// <summary>
        /// NOTAM Location
        /// </summary>
        private readonly string _location;
        /// <summary>
        /// From
        /// </summary>
        private readonly DateTime _from;
        /// <summary>
        /// To
        /// </summary>
        private readonly DateTime _to;
        /// <summary>
        /// Bottom
        /// </summary>
        private readonly Distance _bottom;
        /// <summary>
        /// Top
        /// </summary>
        private readonly Distance _top;
        /// <summary>
        /// NOTAM Description
        /// </summary>
        private readonly string _description;
        /// <summary>
        /// NOTAM Points
        /// </summary>
        private readonly IList<IAirspacePoint> _points;
        /// <summary>
        /// NOTAM Cancel Series
        /// </summary>
        private readonly NOTAMSeries? _cancelSeries;
        /// <summary>
        /// NOTAM Cancel Number
        /// </summary>
        private readonly int? _cancelNumber;
        /// <summary>
        /// NOTAM Cancel Year
        /// </summary>
        private readonly byte? _cancelYear;

        /// <summary>
        /// Constructor for the NOTAM
        /// </summary>
        public NOTAM(int id, string nof, NOTAMSeries series, int number, byte year, NOTAMType type, string fir, 
            string code, NOTAMTraffic traffic, NOTAMPurpose purpose, NOTAMScope scope, string location, DateTime startDate, 
            DateTime endDate, Distance bottom, Distance top, string description, bool read, IList<IAirspacePoint> points,
            NOTAMSeries? cancelSeries, int? cancelNumber, byte? cancelYear
            )
        {
            _id = id;
            _nof = nof;
            _series = series;
            _number = number;
            _year = year;
            _type = type;
            _fir = fir;
            _code = code;
            _traffic = traffic;
            _purpose = purpose;
            _scope = scope;
            _location = location;
            _from = startDate;
            _to = endDate;
            // Top and bottom are assigned in the reverse order of the parameters; each still goes
            // to its own field.
            _top = top;
            _bottom = bottom;
            _description = description;
            // Read is the only mutable state; every other field is fixed here so one instance can
            // be shared between lists without copies drifting apart.
            Read = read;
            // The points list is kept by reference, so later changes the caller makes to that list
            // show through Points and Radius.
            _points = points;
            _cancelSeries = cancelSeries;
            _cancelNumber = cancelNumber;
            _cancelYear = cancelYear;
        }

        /// <summary>
        /// Top.
        /// </summary>
        public Distance Top
        {
            get { return _top; }
        }

        /// <summary>
        /// Bottom.
        /// </summary>
        public Distance Bottom
        {
            get { return _bottom; }
        }

        /// <summary>
        /// NOF from which this NOTAM was published.
        /// </summary>
        public string NOF
        {
            get { return _nof; }
        }

        /// <summary>
        /// NOTAM Id.
        /// </summary>
        public int Id
        {
            get { return _id; }
        }

        /// <summary>
        /// NOTAM Series.
        /// </summary>
        public NOTAMSeries Series
        {
            get { return _series; }
        }

        /// <summary>
        /// NOTAM Number.
        /// </summary>
        public int Number
        {
            get { return _number; }
        }

        /// <summary>
        /// NOTAM Year.
        /// </summary>
        public byte Year
        {
            get { return _year; }
        }

        /// <summary>
        /// NOTAM Id, also referred to as Notification code.
        /// </summary>
        public string NotamId
        {
            // Built as series, number, slash, year with no padding, so a series A, number 12 and
            // year 5 gives "A12/5"; the year is the byte as stored, not a four digit year.
            get { return string.Format("{0}{1}/{2}", _series, _number, _year); }
        }

        /// <summary>
        /// Whether NOTAM is a single or a continous all.
        /// </summary>
        public NOTAMType Type
        {
            get { return _type; }
        }

        /// <summary>
        /// FIR identifier this NOTAM applies to.
        /// </summary>
        public string FIR
        {
            get { return _fir; }
        }

        /// <summary>
        /// NOTAM Parameter for the NOTAM, resolved from FIR/NOTAM code combination.
        /// </summary>
        public string Code
        {
            get { return _code; }
        }

        /// <summary>
        /// NOTAM Traffic.
        /// </summary>
        public NOTAMTraffic Traffic
        {
            get { return _traffic; }
        }

        /// <summary>
        /// NOTAM Purpose
        /// </summary>
        public NOTAMPurpose Purpose
        {
            get { return _purpose; }
        }

        /// <summary>
        /// NOTAM Scope
        /// </summary>
        public NOTAMScope Scope
        {
            get { return _scope; }
        }

        /// <summary>
        /// Location those this NOTAM refers to.
        /// </summary>
        public string Location
        {
            get { return _location; }
        }

        /// <summary>
        /// The start of the validity period for this NOTAM.
        /// </summary>
        public DateTime From
        {
            get { return _from; }
        }

        /// <summary>
        /// The end of the validity period for this NOTAM
        /// </summary>
        public DateTime To
        {
            get { return _to; }
        }

        /// <summary>
        /// The content of this NOTAM
        /// </summary>
        public string Description
        {
            get { return _description; }
        }

        /// <summary>
        /// Indicates whether this NOTAM has been marked as read.
        /// </summary>
        public bool Read
        {
            // Settable after construction so marking a NOTAM read needs no new instance.
            get;
            set;
        }

        /// <summary>
        /// The points defining the NOTAM.
        /// </summary>
        public IList<IAirspacePoint> Points
        {
            get { return _points; }
        }

        /// <summary>
        /// A NOTAMs cancel (replace) series.
        /// </summary>
        public NOTAMSeries? CancelSeries
        {
            get { return _cancelSeries; }
        }

        /// <summary>
        /// A NOTAMs cancel (replace) number.
        /// </summary>
        public int? CancelNumber
        {
            get { return _cancelNumber; }
        }

        /// <summary>
        /// A NOTAMs cancel (replace) year.
        /// </summary>
        public byte? CancelYear
        {
            get { return _cancelYear; }
        }

        /// <summary>
        /// The radius of the circle defining the NOTAM, if applicable.
        /// </summary>
        public int Radius
        {
            get
            {
                // A null or empty point list means no circle is defined, and int.MaxValue is
                // returned as the no-radius value rather than zero, so range tests that compare
                // against Radius never treat such a NOTAM as small.
                if (_points != null && _points.Count > 0)
                {
                    // Only the first point's radius counts; the double radius is truncated toward
                    // zero by the cast, so 4.9 becomes 4.
                    return (int)_points[0].Radius;
                }
                return int.MaxValue;
            }
        }
    }
}
