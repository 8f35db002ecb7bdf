/*
 * Pairs a Document with the path it should move to.
 */
using System;

namespace Garvelin.Core
{
    public class MoveDocument : IComparable
    {
        public Document Document { get; private set; }
        public string NewPath { get; private set; }

        public MoveDocument(Document doc, string newPath)
        {
            Document = doc;
            NewPath = newPath;
        }

        public int CompareTo(object obj)
        {
            var doc = (MoveDocument)obj;
            // Operands are swapped, so sorting gives descending path order, putting b.jpg before
            // a.jpg.
            return doc.Document.CompareTo(Document);
        }
    }
}
