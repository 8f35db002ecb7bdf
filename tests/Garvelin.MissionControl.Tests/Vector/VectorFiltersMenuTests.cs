/*
 * Writes a one-shape vector archive to a fresh temp directory and points the shared SystemSettings
 * at it. It then creates a ShapeService and checks what VectorManager.Instance.PopulateFiltersMenu
 * writes into a menu that records its items. The settings directory and the manager's renderers
 * are shared state, so the finally block restores the one and clears the other.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Garvelin.Components.Common;
using Garvelin.Vector;
using Garvelin.Vector.Compilation;
using Garvelin.Vector.Domain;
using Garvelin.Vector.Internal;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Settings;
using Xunit;

namespace Garvelin.MissionControl.Tests.Vector
{
    public class VectorFiltersMenuTests
    {
        /// <summary>
        /// The smallest concrete service. EnsureVectorDataExists does nothing, and "Shapes" is the
        /// layer text expected at the top of the menu.
        /// </summary>
        private class ShapeService : VectorService<VectorShape>
        {
            public ShapeService(VectorEntityReader<VectorShape> reader) : base(reader, true, 1) { }
            protected override void EnsureVectorDataExists() { }
            protected override string EntityTypeName => "Shapes";
        }

        /// <summary>Records each toggle item as "indent text=state".</summary>
        private class RecordingMenu : IMenuContext
        {
            /// <summary>
            /// Every submenu shares this one list, so the whole tree lands in one flat list in
            /// order. Each level of nesting adds two spaces of indent.
            /// </summary>
            public readonly List<string> Items;
            private readonly string _indent;

            public RecordingMenu(List<string> items, string indent) { Items = items; _indent = indent; }

            public Location Location => null;

            public IMenuContext AddSubMenuItem<T>(string text, T wrappedEntity, ItemClickedDelegate<T> onClicked, Image icon)
            {
                Items.Add(_indent + text);
                return new RecordingMenu(Items, _indent + "  ");
            }

            public IMenuContext AddSubMenuToggleItem<T>(string text, T wrappedEntity, ItemClickedDelegate<T, bool> onClicked, bool initialState, Image icon)
            {
                Items.Add(_indent + text + "=" + initialState);
                return new RecordingMenu(Items, _indent + "  ");
            }
        }

        [Fact]
        public void FiltersMenuHasALayerToggleWithOneToggleItemPerStyleByName()
        {
            // A random name keeps this archive apart from any other directory.
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            var io = new StructEntityReader<VectorShape>(new EnumWrapper(typeof(VectorShape.VectorDataType), false));
            // The archive holds one BigTown shape named "Oxford" at a single location, written
            // with the same reader the service is given.
            using (var builder = new VectorArchiveBuilder<VectorShape>(dir, io))
                builder.AddShape(new VectorShape { Name = String128.GetString128("Oxford"), DataType = VectorShape.VectorDataType.BigTown },
                    new List<Location> { new Location(51.75, -1.25, 0) });

            // The old directory is kept so the finally block can put it back on the shared
            // settings object.
            var settings = SystemSettings.Current;
            var vectorDirectory = settings.VectorDataDirectory;
            settings.VectorDataDirectory = dir;
            try
            {
                // The service is created only after VectorDataDirectory points at the new archive.
                using (new ShapeService(io))
                {
                    var menu = new RecordingMenu(new List<string>(), "");
                    VectorManager.Instance.PopulateFiltersMenu(menu);

                    // The expected list has one toggle per VectorDataType name, not just BigTown,
                    // sorted and indented one level under "Shapes=True", all switched on. For
                    // example, it includes "  VectorDataType.BigTown=True".
                    var styles = System.Enum.GetNames(typeof(VectorShape.VectorDataType)).OrderBy(n => n)
                        .Select(n => "  VectorDataType." + n + "=True");
                    Assert.Equal(new[] { "Shapes=True" }.Concat(styles), menu.Items);
                }
            }
            finally
            {
                settings.VectorDataDirectory = vectorDirectory;
                // Clearing renderers on the singleton keeps this test's layer out of later tests.
                VectorManager.Instance.ClearRenderers();
                Directory.Delete(dir, true);
            }
        }
    }
}
