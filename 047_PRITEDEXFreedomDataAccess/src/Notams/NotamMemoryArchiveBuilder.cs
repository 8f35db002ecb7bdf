/*
 * Writes NOTAM shapes into an archive in the caller's MemoryStream using a NotamDriver, AddNotam
 * passing each NOTAM and its outline locations to the base AddShape.
 */
using System.Collections.Generic;
using Ionic.Zip;
using Garvelin.Components.Common;
using Garvelin.Core;
using Garvelin.Vector.Compilation;
using System.IO;
using Garvelin.Vector.Domain;

namespace PRITEDEX.Freedom.DataAccess.Notams
{
    public class NotamMemoryArchiveBuilder : VectorMemoryArchiveBuilder<NotamDefinition>
    {
        public NotamMemoryArchiveBuilder(MemoryStream memoryStream) : base(new NotamDriver(), memoryStream)
        {

        }

        public void AddNotam(NotamDefinition notam, List<Location> locations)
        {
            AddShape(notam, locations);
        }
    }
}
