/*
 * Filters navaids for map display using a flag set of navaid types. Setting Type raises
 * FilterChanged only when the value actually changes. Load restores the saved settings, or creates
 * VOR_DME filters that are hidden from the map.
 */
using System;
using Garvelin.Components.Common;
using Garvelin.Vector;
using Garvelin.Vector.Domain;
using Garvelin.Vector.Internal;

namespace PRITEDEX.Freedom.DataAccess.Navaids
{
    public class NavaidFilters : VectorFilters<NavaidDefinition>
    {
        private NAVAIDType _type;
        public NAVAIDType Type
        {
            get
            {
                return _type;
            }
            set
            {
                if (_type == value)
                    return;

                _type = value;
                InvokeFilterChanged();
            }
        }

        public override bool DoDisplay(NavaidDefinition entity)
        {
            // The navaid shows only if the base filter passes and its type shares at least one bit
            // with Type.
            return base.DoDisplay(entity) && (entity.NavaidType & Type) > 0;
        }

        public override void SetFilter(Freedom.Domain.EnumFieldWrapper enumFieldWrapper, bool state)
        {
            // The XOR flips the field's bits, so a second call with the same field clears them
            // again; state is not read.
            Type ^= (NAVAIDType)enumFieldWrapper.Value;
        }

        public override bool GetFilter(Freedom.Domain.EnumFieldWrapper enumFieldWrapper)
        {
            return (Type & (NAVAIDType)enumFieldWrapper.Value) > 0;
        }

        public static NavaidFilters Load()
        {
            NotifyChangesOff();
            NavaidFilters filters = Freedom.Settings.SettingsBase.Load<NavaidFilters>(false);
            if (filters == null)
                filters = Create();
            NotifyChangesOn();
            return filters;
        }

        static NavaidFilters Create()
        {
            return new NavaidFilters()
                       {
                           Type = NAVAIDType.VOR_DME,
                           ShowOnMap = false,
                       };
        }
    }
}
