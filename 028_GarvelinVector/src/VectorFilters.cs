using System;
using System.Xml.Serialization;
using System.Drawing.Design;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Drawing;
using PRITEDEX.Freedom.Settings;
using Garvelin.Components.Common;
using Garvelin.Vector.Internal;


namespace Garvelin.Vector
{
    /// <summary>
    /// Base class for implementing filters on the map's vector features <br />
    /// Subclasses should wrap bool properties and
    /// call SuspendChangeNotifications() then every time a filter value is changed
    /// call <see cref="VectorFilters{T}.ResumeChangeNotifications"/> to tell the Vector layer to redraw
    /// </summary>
    public class VectorFilters<T> : SettingsBase where T : IVectorDefinition
    {
        public event EventHandler FilterChanged;

        private TileLoader<T> _tileLoader;
        private VectorRenderer<T> _renderer;

        /// <summary>
        /// convenience function to call suspend on all vector filters
        /// </summary>
        public void SuspendChangeNotifications()
        {
            _notifyChanges = false;
        }

        /// <summary>
        /// convenience function so call Resume on all vector filters  and notify any listeners of changes
        /// </summary>
        public void ResumeChangeNotifications()
        {
            _notifyChanges = true;
            InvokeFilterChanged();
        }

        /// <summary>
        /// Returns TRUE if the entity should be loaded. By default this is the same as <see cref="DoDisplay"/>.
        /// </summary>
        public virtual bool DoLoad(T entity)
        {
            return DoDisplay(entity);
        }


        /// <summary>
        /// subclasses may override this to implement style independent filter rendering.
        /// </summary>
        public virtual bool DoDisplay(T entity)
        {
            // Any type whose name contains "DetailedAirfield" is always displayed, whatever
            // ShowOnMap and the style flags say.
            if (typeof(T).Name.Contains("DetailedAirfield")) return true;
            // A style shows only when its bit is set, so a style ID of 5 tests mask 1 << 5 = 32.
            // The starting value of -1 has every bit set, so every style shows until filters are
            // assigned.
            return _showOnMap && (ActiveAirspaceFlags & (1 << entity.GetStyleId())) != 0;
        }

        /// <summary>
        /// Control whether this VectorFilter is enabled <br />
        /// Redraw the Vector layer if true and the property changes
        /// </summary>
        [ExcludeOption(DeviceType.Any)]
        public bool ShowOnMap
        {
            get { return _showOnMap; }
            set
            {
                if (value == _showOnMap)
                    return;
                _showOnMap = value;
                InvokeFilterChanged();
            }
        }

        /// <summary>
        /// clears ActiveAirspaceFlags and sets a flag for each style in value
        /// </summary>
        public void SetStyleFilters(EnumWrapper value, bool invokeFilterChanged)
        {
            // This replaces the whole mask rather than merging into it. An empty wrapper leaves 0,
            // which hides every style.
            ActiveAirspaceFlags = 0;
            for (int i = 0; i < value.Count; i++)
            {
                // A shift of 32 or more would not fit in the int mask, so values above 31 are
                // rejected. An exception partway through leaves only the earlier bits set.
                if (value[i].Value > 31)
                    throw new InvalidOperationException("This property only supports enums with values between 1 and 31 inclusive");
                // Adding works like OR only for distinct values. A duplicate value would carry
                // into the next bit, so { 3, 3 } gives 16 instead of 8.
                ActiveAirspaceFlags += (1 << value[i].Value);
            }
            if (invokeFilterChanged)
                InvokeFilterChanged();
        }

        /// <summary>
        /// Style IDs in this enum are 1-based
        /// </summary>
        [XmlIgnore]
        public EnumWrapper StyleFilters
        {
            get
            {
                // Get all style IDs
                EnumWrapper ret = new EnumWrapper(_tileLoader.GetStyleMappings());

                // Go through styles, and remove any that are disabled
                for (int i = 0; i < ret.Count; i++)
                {
                    // This reads the current mask, so the getter reflects SetFilter and
                    // SetStyleFilters changes without any extra state.
                    if (!GetFilter(ret[i]))
                    {
                        // Stepping i back makes the next pass re-check the element that shifted
                        // into slot i.
                        ret.RemoveAt(i--); // decrement i after removing since the list just got shorter
                    }
                }
                return ret;
            }

            set { SetStyleFilters(value, true); }
        }

        /// <summary>
        /// mapview will assign a reference to all the vector filter classes assigned
        /// </summary>
        [XmlIgnore]
        internal TileLoader<T> TileLoader
        {
            set { _tileLoader = value; }
        }

        /// <summary>
        /// mapview will assign a reference to all the vector filter classes assigned
        /// </summary>
        [XmlIgnore]
        internal VectorRenderer<T> Renderer
        {
            set { _renderer = value; }
        }

        /// <summary>
        /// Bit n stands for style ID n. Style IDs are 1-based, so bit 0 is normally unused.
        /// </summary>
        protected int ActiveAirspaceFlags { get; set; }

        /// <summary>
        /// This flag is static, so suspending notifications on any filter instance silences every
        /// VectorFilters&lt;T&gt; that shares the same T.
        /// </summary>
        private static bool _notifyChanges = true;
        protected bool _showOnMap = true;

        public VectorFilters()
            : base(false)
        {
            ActiveAirspaceFlags = -1;
        }

        public virtual void SetFilter(EnumFieldWrapper enumFieldWrapper, bool state)
        {
            bool old = GetFilter(enumFieldWrapper);
            // The flag is only toggled when the state really changes. Adding or subtracting the
            // bit twice would corrupt the neighbouring bits.
            if (old != state)
            {
                if (old)
                    ActiveAirspaceFlags -= (1 << enumFieldWrapper.Value);
                else
                    ActiveAirspaceFlags += (1 << enumFieldWrapper.Value);
                InvokeFilterChanged();
            }
        }

        public virtual bool GetFilter(EnumFieldWrapper enumFieldWrapper)
        {
            return (ActiveAirspaceFlags & (1 << enumFieldWrapper.Value)) != 0;
        }

        protected void InvokeFilterChanged()
        {
            // Nothing is invalidated, raised or saved until a renderer has been assigned. Changes
            // made before then stay only in memory.
            if (_notifyChanges && _renderer != null)
            {
                // The renderer cache is dropped before listeners run, so any redraw they trigger
                // draws with the new filters.
                _renderer.InvalidateCache();

                if (FilterChanged != null)
                    FilterChanged(this, EventArgs.Empty);

                // Locking on the runtime type makes Save calls from different instances of the
                // same closed type run one at a time.
                lock (GetType())
                {
                    Save();
                }
            }
        }

        protected static void NotifyChangesOff()
        {
            _notifyChanges = false;
        }

        protected static void NotifyChangesOn()
        {
            _notifyChanges = true;
        }
    }
}
