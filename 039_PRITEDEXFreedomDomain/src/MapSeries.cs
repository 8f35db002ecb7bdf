/*
 * Models an installed chart series, plus a list of series that can be shown as listable items and
 * that tracks user and system defaults. MapSeries is mostly fixed at construction; only
 * ZoomLevels, IsDefault, HasExpired, NewChartFormatSupported, ChartProvider, Text and
 * AdditionalText change afterwards. MapSeriesList keeps the user default in step with each series'
 * IsDefault flag. Both default getters fall back to the first series and throw a user-facing
 * exception when the list is empty.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Garvelin.Components.Common;
using System.ComponentModel;

namespace PRITEDEX.Freedom.Domain
{
	public class MapSeries : IListableItem
	{
	    private readonly int _id;
	    private Region _extent;
        private IMapGroupList _zoomLevels;
        private bool _isDefault;
        private readonly int _projectionId;
        private readonly DateTime _expiryDate;
        private readonly string _code;
        private string _description;
        private readonly string _scale;
        private readonly int _startupZoom;
        private string _additionalText;
        private bool _hasExpired;

		public override string ToString()
		{
            return string.Format("Id: {0}, Code: {1}", _id, _code);
		}

        /// <summary>
        /// Takes the extent as a Region together with a projection object; the other constructor
        /// passes null for the projection.
        /// </summary>
        public MapSeries(Int32 id, Region extent, bool isDefault, Int32 projectionId, DateTime expiryDate, String code, String description, String scale, Int32 startupZoom, IMapProjection projection)
		{
				_id = id;
				_extent = extent;
				_isDefault = isDefault;
				_projectionId = projectionId;
				_expiryDate = expiryDate;
				_code = code;
				_description = description;
				_scale = scale;
				_startupZoom = startupZoom;
			    Projection = projection;
		}

		/// <summary>
		/// Series built this way have a null Projection; FindByProjection matches on ProjectionId.
		/// </summary>
		public MapSeries(Int32 id, Location extentTopLeft, Location extentBottomRight, bool isDefault, Int32 projectionId, DateTime expiryDate, String code, String description, String scale, Int32 startupZoom) :
			this (id, new Region(extentTopLeft, extentBottomRight), isDefault, projectionId, expiryDate, code, description, scale, startupZoom, null)
		{
		}

		public Int32 Id
		{
			get { return _id; }
		}

		public Region Extent
	    {
	        get { return _extent; }
	    }

        public IMapGroupList ZoomLevels
        {
            get { return _zoomLevels; }
            set { _zoomLevels = value; }
        }

        public bool IsDefault
        {
            get { return _isDefault; }
            set { _isDefault = value; }
        }

        public Int32 ProjectionId
        {
            get { return _projectionId; }
        }

        public DateTime ExpiryDate
        {
            get { return _expiryDate; }
        }

	    public bool HasExpired
	    {
	        get { return _hasExpired; }
	        set { _hasExpired = value; }
	    }

        public String Code
        {
            get { return _code; }
        }

        public String Description
        {
            get { return _description; }
        }

		public String Scale
        {
            get { return _scale; }
        }

        public Int32 StartupZoom
        {
            get { return _startupZoom; }
        }

        public bool NewChartFormatSupported
        {
            get; set;
        }

        public IMapProjection Projection {get; private set;} 

        public ChartProviderType ChartProvider {get;set;}

        #region IListableItem Members

        /// <summary>
        /// Text reads and writes the description, so renaming an item through the list interface
        /// also changes Description.
        /// </summary>
        public string Text
        {
            get { return _description; }
            set { _description = value; }
        }

        /// <summary>
        /// The setter is ignored, so a list's state never changes HasExpired.
        /// </summary>
        public bool State
        {
            get { return HasExpired;  }
            set {}
        }

        public string AdditionalText
        {
            get { return _additionalText;  }
            set { _additionalText = value; }
        }

        #endregion
	}

    public class MapSeriesList : List<MapSeries>, IListableItemList
    {
        private MapSeries _userDefault;
        private MapSeries _sysDefault;

        public MapSeriesList(IEnumerable<MapSeries> innerList)
        {
            AddRange(innerList);
        }

        public MapSeriesList()
        {
        }

        #region IListableItemList Members

        IListableItem IListableItemList.this[int index]
        {
            get { return this[index]; }
        }

        int IListableItemList.Count
        {
            get { return Count; }
        }

        void IListableItemList.Add(IListableItem item)
        {
            // Anything that is not a MapSeries, including null, is rejected with
            // ArgumentException.
            if (item is MapSeries)
            {
                Add(item as MapSeries);
                return;
            }
            throw new ArgumentException("Add(IListableItem item) must be a MapSeries to add to the MapSeries list", "item");
        }

        #endregion

        /// <summary>
        /// An unknown code is ignored and leaves the current user default in place.
        /// </summary>
        public void UpdateUserDefault(string mapSeriesCode)
        {
            MapSeries field = FindByCode(mapSeriesCode);
            
            if (field != null)
                UpdateUserDefault(field);
        }
        public void UpdateUserDefault(MapSeries series)
        {
            if (series != null)
            {
                // Clears the flag on the previous user default first, so the series being replaced
                // stops reporting IsDefault.
                if (_userDefault != null)
                    _userDefault.IsDefault = false;

                _userDefault = series;
                _userDefault.IsDefault = true;
            }
        }

        public void SetSystemDefault(string code)
        {
            MapSeries field = FindByCode(code);

            if (field != null)
                SetSystemDefault(field);
        }
        /// <summary>
        /// Only records the series and does not touch IsDefault, unlike UpdateUserDefault. Null is
        /// ignored.
        /// </summary>
        public void SetSystemDefault(MapSeries series)
        {
            if (series != null)
                _sysDefault = series;
        }

		public MapSeries UserDefault
		{
			get 
			{
				// Until a user default has been chosen, the first series stands in for it.
				if (_userDefault == null) 
				{
                    if (Count == 0)
                        throw new ExceptionWithUserMessage("No charts are installed on this device.", "MapScreen.NoChartsInstalled");

					return this[0];
				}
				return _userDefault;
			}
		}

		public MapSeries SystemDefault
		{
			get 
			{
                // Until a system default has been set, the first series stands in for it.
                if (_sysDefault == null)
                {
                    if (Count == 0)
                        throw new ExceptionWithUserMessage("No charts are installed on this device.", "MapScreen.NoChartsInstalled");

                    return this[0];
                }
			    return _sysDefault;
			}
		}

        public MapSeries FindById(Int32 id)
        {
            return Find(m => m.Id == id);
        }

        public MapSeries FindByCode([NotNull] String code)
        {
            // Uses an exact, case-sensitive string match and returns the first hit, or null if
            // there is none.
            return Find(ms => ms.Code == code);
        }

        public List<MapSeries> FindByProjection(Int32 projectionId)
        {
            // Returns a new list, which is empty rather than null when nothing matches.
            return FindAll(m => m.ProjectionId == projectionId);
        }
    }
}
