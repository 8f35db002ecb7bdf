using System.Collections.Generic;
using System.IO;
using PRITEDEX.Freedom.Settings;
using Garvelin.IO.Serialisation;

namespace Garvelin.Charts.Management
{
    public class ChartDisplayOrder
    {
        public static readonly string SavePath =
            Path.Combine(SystemSettings.Current.SettingsDirectory, "ChartDisplayOrder.xml");

        /// <summary>
        /// Constructs an instance of ChartDisplayOrder from XML at <see cref="SavePath"/>.
        /// If no saved file exists, a new instance will be returned in its default state.
        /// That is, you'll never get null.
        /// </summary>
        /// <returns>A ChartDisplayOrder, which will never be null.</returns>
        public static ChartDisplayOrder FromFile()
        {
            // The parameterless overload falls back to a default instance; the path overload
            // returns null for a missing file.
            return FromFile( SavePath ) ?? new ChartDisplayOrder();
        }

        /// <summary>
        /// Constructs an instance of ChartDisplayOrder from XML at <paramref name="path"/>.
        /// If no saved file exists, null is returned.
        /// </summary>
        /// <returns></returns>
        public static ChartDisplayOrder FromFile(string path)
        {
            if ( !File.Exists( path ) )
            {
                return null;
            }

            return XmlSerialisationSupport.DeserialiseFromFile<ChartDisplayOrder>( path );
        }

        /// <summary>
        /// Constructs a new instance of <see cref="ChartDisplayOrder"/> from the specified collection.
        /// </summary>
        /// <param name="chartNames"></param>
        /// <returns>A new instance of ChartDisplayOrder. Note that the FamilyOrder will be empty.</returns>
        public static ChartDisplayOrder FromCollection(ICollection<string> chartNames)
        {
            // Families are created in order of first appearance, and charts keep their input order
            // within each family.
            var newInstance = new ChartDisplayOrder();
            foreach (var chart in chartNames)
            {
                // Charts with no recognisable family all go into the "" family.
                var family = ChartInfo.GetChartFamilyFromName(chart);
                var familyDisplayOrder = newInstance.GetOrderForFamily(family);
                if (familyDisplayOrder == null)
                {
                    familyDisplayOrder = new ChartFamilyDisplayOrder { Family = family };
                    newInstance.ChartFamilyOrders.Add(familyDisplayOrder);
                }

                familyDisplayOrder.ChildChartOrder.Add( chart );
            }
            return newInstance;
        }

        public ChartDisplayOrder()
        {
            ChartFamilyOrders = new List<ChartFamilyDisplayOrder>();
        }

        public void Save()
        {
            Save( SavePath );
        }

        public void Save(string path)
        {
            XmlSerialisationSupport.SerialiseToFile( this, path );
        }

        public List<ChartFamilyDisplayOrder> ChartFamilyOrders { get; set; }

        public ChartFamilyDisplayOrder GetOrderForFamily(string family)
        {
            if ( ChartFamilyOrders == null )
            {
                return null;
            }

            foreach ( var orderForFamily in ChartFamilyOrders )
            {
                if ( orderForFamily.Family == family )
                {
                    return orderForFamily;
                }
            }

            return null;
        }

        public ChartFamilyDisplayOrder RemoveFamily(string family)
        {
            var orderForFamily = GetOrderForFamily( family );
            if ( orderForFamily != null )
            {
                ChartFamilyOrders.Remove( orderForFamily );
                return orderForFamily;
            }

            return null;
        }

        public IList<string> Flatten()
        {
            var flattenedChartNames = new List<string>();
            foreach ( var chartFamilyDisplayOrder in ChartFamilyOrders )
            {
                foreach ( var chart in chartFamilyDisplayOrder.ChildChartOrder )
                {
                    flattenedChartNames.Add( chart );
                }
            }
            return flattenedChartNames;
        }

        /// <summary>
        /// Families not named in familyOrder are dropped, and so are their charts. Names repeated
        /// in familyOrder are added once, because the first pass removes them.
        /// </summary>
        public void OrderByFamily(ICollection<string> familyOrder)
        {
            var orderedList = new List<ChartFamilyDisplayOrder>();
            foreach ( var chartFamily in familyOrder )
            {
                var orderForFamily = RemoveFamily( chartFamily );
                if ( orderForFamily != null )
                {
                    orderedList.Add( orderForFamily );
                }
            }
            ChartFamilyOrders = orderedList;
        }
    }
}
