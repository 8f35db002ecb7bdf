using System.IO;
using PRITEDEX.Freedom.Settings;
using Garvelin.Vector;
using Garvelin.Vector.Internal;

namespace PRITEDEX.Freedom.DataAccess.DetailedAirfields
{
    /// <summary>
    /// The detailed-airfield layer (airfields' ground layouts), drawn between the airfields and
    /// their runways.
    /// </summary>
    public class DetailedAirfieldReader : VectorService<DetailedAirfieldObjectDefinition>
    {
        public static readonly DetailedAirfieldReader Default;

        /// <summary>
        /// Default stays null when DetailedAirfieldObjectDefinition.vector is absent at type
        /// initialisation, so callers must check it before use.
        /// </summary>
        static DetailedAirfieldReader()
        {
            if (File.Exists(Path.Combine(SystemSettings.Current.VectorDataDirectory, "DetailedAirfieldObjectDefinition.vector")))
            {
                Default = new DetailedAirfieldReader(true);
            }
        }

        public DetailedAirfieldReader(bool isRenderable)
            : base(new StructEntityReader<DetailedAirfieldObjectDefinition>(new DetailedAirfieldObjectDefinition().GetStyleMappings()), isRenderable, 420)
        {
        }

        /// <summary>
        /// There is no import step: the detailed-airfield file must already exist.
        /// </summary>
        protected override void EnsureVectorDataExists()
        {
        }

        protected override string EntityTypeName
        {
            get { return "EntityType.DetailedAirfield"; }
        }
    }
}
