/*
 * Serves obstruction vector data. The static Default is created only when
 * ObstructionDefinition2.vector exists in the vector data directory and stays null otherwise, and
 * EnsureVectorDataExists does nothing here. The constructor loads the saved ObstructionFilters and
 * hooks ModifyObstruction into the loader, so each record is restyled from the current
 * ShowPointsAsIcons before it is wrapped.
 */
using System;
using System.IO;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Drawing;
using PRITEDEX.Freedom.Settings;
using Garvelin.Components.Common;
using Garvelin.Core;
using Garvelin.Vector;
using Garvelin.Vector.Domain;
using Garvelin.Vector.Internal;

namespace PRITEDEX.Freedom.DataAccess.Obstructions
{
    public class ObstructionReader : VectorService<ObstructionDefinition2>
    {
        public static readonly ObstructionReader Default;

        static ObstructionReader()
        {
            if(File.Exists(Path.Combine(SystemSettings.Current.VectorDataDirectory, "ObstructionDefinition2.vector")))
            {
                Default = new ObstructionReader(true);
            }
        }

        public ObstructionReader(bool isRenderable)
            : base(new StructEntityReader<ObstructionDefinition2>(new ObstructionDefinition2().GetStyleMappings()), isRenderable, 350)
        {
            Filters = ObstructionFilters.Load();
            GetLoader().GenerateVectorWrapper = ModifyObstruction;
        }

        enum StyleMode
        {
            Icon,
            Height
        }

        /// <summary>
        /// obs is a copy, so setting ShowPointsAsIcons changes only the copy handed to the wrapper,
        /// whose points come from loadPoints here.
        /// </summary>
        private VectorWrapper<ObstructionDefinition2> ModifyObstruction(uint id, ObstructionDefinition2 obs, Func<VectorPoint[]> loadPoints)
        {
            obs.ShowPointsAsIcons = Filters.ShowPointsAsIcons;
            return new VectorWrapper<ObstructionDefinition2>(id, obs, loadPoints());
        }

        /// <summary>
        /// Hides the base Filters with the obstruction type; the getter returns null if the base
        /// filter is of some other type.
        /// </summary>
        public new ObstructionFilters Filters
        {
            get
            {
                return base.Filters as ObstructionFilters;
            }
            set
            {
                base.Filters = value;
            }
        }

        protected override void EnsureVectorDataExists()
        {
        }

        /// <summary>
        /// Should we supply obstructions?
        /// </summary>
        public override bool ShouldRender
        {
            // Adds a zoom floor: nothing renders below SettingsManager.ObstructionMinRenderLevel,
            // even when the base allows it.
            get
            {
                return base.ShouldRender &&
                    this.ZoomLevel >= SettingsManager.ObstructionMinRenderLevel;
            }
        }

        protected override string EntityTypeName
        {
            get { return "EntityType.Obstruction"; }
        }
    }
}
