/*
 * A MemoryStream whose Dispose override only forwards to the base class.
 */
using System.IO;

namespace Garvelin.IO
{
    public class GarvelinMemoryStream : MemoryStream
    {
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
