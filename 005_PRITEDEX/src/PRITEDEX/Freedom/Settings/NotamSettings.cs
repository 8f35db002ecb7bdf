/*
 * Holds the NOTAM filter choices in one shared NotamSettings.Current, loaded through
 * SettingsBase.Load or built from defaults when Load returns null. A load exception is logged and
 * rethrown. Each filter category is a flags enum. The static Get methods turn a stored mask into
 * an EnumWrapper of the individual fields it contains. The Set methods fold a list of picked
 * fields back into a mask by summing their values.
 */
using System;
using System.Collections.Generic;
using Garvelin.Common;
using Garvelin.Components.Common;
using PRITEDEX.Freedom.Domain;

namespace PRITEDEX.Freedom.Settings
{
    public class NotamSettings : SettingsBase
    {
        #region Static Properties

        [NotNull]
        public static readonly NotamSettings Current;

        #endregion
        
        #region Class Constructors

        static NotamSettings()
        {
            try
            {
                Current = Load<NotamSettings>() ?? new NotamSettings();
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("Error loading notam settings", ex);
                throw;
            }
        }

        internal NotamSettings()
        {
            ShowNotamRead = false;
            ShowNotamLocation = string.Empty;
            ShowNotamType = NOTAMType.NavigationWarning | NOTAMType.Allocation | NOTAMType.Gunnery | NOTAMType.Civil;
            ShowNotamTraffic = NOTAMTraffic.I | NOTAMTraffic.Military | NOTAMTraffic.VisualUnknown;
            ShowNotamScope = NOTAMScope.FIR | NOTAMScope.E | NOTAMScope.Local | NOTAMScope.W | NOTAMScope.K | NOTAMScope.Military;
            ShowNotamPurpose = NOTAMPurpose.Operational | NOTAMPurpose.B | NOTAMPurpose.M | NOTAMPurpose.Obstructions | NOTAMPurpose.Navigation | NOTAMPurpose.Communications | NOTAMPurpose.Information;
            ShowNotamCode = NOTAMQCode.QMNXX | NOTAMQCode.QMUXX | NOTAMQCode.QMXXX | NOTAMQCode.QSAXX | NOTAMQCode.QSTXX | NOTAMQCode.QSXXX | NOTAMQCode.QWEXX | NOTAMQCode.QWUXX | NOTAMQCode.QWPXX | NOTAMQCode.QWELW | NOTAMQCode.QWMLW | NOTAMQCode.QWXLW;
            ShowNotamRadius = NotamRadius.Radius150;
            // The default time window starts at the local time of construction and ends 24 hours
            // later. For example, an object built at 09:00 gets an end of 09:00 the following day.
            ShowNotamStart = DateTime.Now;
            ShowNotamEnd = ShowNotamStart.AddDays(Convert.ToDouble(1));
        }

        #endregion

        #region Instance Properties

        public bool ShowNotamRead { get; set; }
        public string ShowNotamLocation { get; set; }
        public NOTAMType ShowNotamType { get; set; }
        public NOTAMTraffic ShowNotamTraffic { get; set; }
        public NOTAMScope ShowNotamScope { get; set; }
        public NOTAMPurpose ShowNotamPurpose { get; set; }
        public NOTAMQCode ShowNotamCode { get; set; }
        public NotamRadius ShowNotamRadius { get; set; }
        public DateTime ShowNotamStart { get; set; }
        public DateTime ShowNotamEnd { get; set; }
        /// <summary>
        /// ShowNotamTop, ShowNotamBottom, LastUpdate and LastChecked get no values in the
        /// constructor, so they start at their type defaults.
        /// </summary>
        public Distance ShowNotamTop { get; set; }
        public Distance ShowNotamBottom { get; set; }

        public DateTime LastUpdate { get; set; }
        public DateTime LastChecked { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// The Set methods change Current only in memory; this call writes the shared instance out
        /// through Save.
        /// </summary>
        public static void SaveChanges()
        {
            Current.Save();
        }

        #endregion

        #region Static Methods

        [NotNull]
        public static EnumWrapper GetSelectedNotamType()
        {
            return GetSelectedFromEnum<NOTAMType>(Current.ShowNotamType);
        }

        [NotNull]
        public static void SetSelectedNotamType(IList<EnumFieldWrapper> source)
        {
            Current.ShowNotamType = (NOTAMType) SetSelectedFromList(source);
        }

        [NotNull]
        public static EnumWrapper GetSelectedNotamTraffic()
        {
            return GetSelectedFromEnum<NOTAMTraffic>(Current.ShowNotamTraffic);
        }

        [NotNull]
        public static void SetSelectedNotamTraffic(IList<EnumFieldWrapper> source)
        {
            Current.ShowNotamTraffic = (NOTAMTraffic) SetSelectedFromList(source);
        }

        [NotNull]
        public static EnumWrapper GetSelectedNotamScope()
        {
            return GetSelectedFromEnum<NOTAMScope>(Current.ShowNotamScope);
        }

        [NotNull]
        public static void SetSelectedNotamScope(IList<EnumFieldWrapper> source)
        {
            Current.ShowNotamScope = (NOTAMScope) SetSelectedFromList(source);
        }

        [NotNull]
        public static EnumWrapper GetSelectedNotamPurpose()
        {
            return GetSelectedFromEnum<NOTAMPurpose>(Current.ShowNotamPurpose);
        }

        [NotNull]
        public static void SetSelectedNotamPurpose(IList<EnumFieldWrapper> source)
        {
            Current.ShowNotamPurpose = (NOTAMPurpose) SetSelectedFromList(source);
        }

        [NotNull]
        public static EnumWrapper GetSelectedNotamCode()
        {
            return GetSelectedFromEnum<NOTAMQCode>(Current.ShowNotamCode);
        }

        [NotNull]
        public static void SetSelectedNotamCode(IList<EnumFieldWrapper> source)
        {
            Current.ShowNotamCode = (NOTAMQCode) SetSelectedFromList(source);
        }

        /// <summary>
        /// Converts the mask to uint and keeps every TEnum field whose value shares at least one
        /// bit with it. For a mask of 5, fields with values 1 and 4 are kept and 2 is not. A field
        /// made of several bits is kept if any one of them is set. A mask of 0 yields an empty
        /// collection.
        /// </summary>
        private static EnumWrapper GetSelectedFromEnum<TEnum>(Enum source)
        {
            var list = new List<TEnum>();
            var convertedType = Convert.ToUInt32(source);
            int i;
            var wrapper = new EnumWrapper(typeof(TEnum), true);
            for (i = 0; i < wrapper.Count; ++i)
            {
                if ((wrapper[i].Value & convertedType) != 0)
                {
                    list.Add((TEnum)(object)wrapper[i].Value);
                }
            }

            return EnumWrapper.FromCollection(list);
        }

        /// <summary>
        /// Values are added, not OR-ed. For distinct single-bit fields such as 1, 2 and 8, the
        /// total of 11 is the same mask an OR would give, but a field listed twice adds its value
        /// twice. An empty list gives 0, which clears every flag in that category.
        /// </summary>
        public static uint SetSelectedFromList(IList<EnumFieldWrapper> source)
        {
            var total = 0U;
            foreach (var type in source)
            {
                total += (uint) type.Value;
            }

            return total;
        }

        #endregion
    }
}
