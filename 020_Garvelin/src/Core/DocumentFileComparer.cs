/*
 * Treats two documents as equal when category location joined with relative file matches ignoring
 * case, so equal documents also hash equally.
 */
using System.Collections.Generic;
using System.IO;

namespace Garvelin.Core
{
    public class DocumentFileComparer : IEqualityComparer<Document>
    {
        public bool Equals(Document x, Document y)
        {
            // As in GetHashCode, null paths are replaced by "" here.
            var xFile = Path.Combine(x.CategoryLocation ?? "", x.RelativeFile ?? "").ToLowerInvariant();
            var yFile = Path.Combine(y.CategoryLocation ?? "", y.RelativeFile ?? "").ToLowerInvariant();
            // On Windows, "Photos" with "a\B.jpg" and "photos" with "A\b.jpg" both become
            // "photos\a\b.jpg", so they are equal.
            return xFile == yFile;
        }

        public int GetHashCode(Document obj)
        {
            var file = Path.Combine(obj.CategoryLocation ?? "", obj.RelativeFile ?? "").ToLowerInvariant();
            return file.GetHashCode();
        }
    }
}
