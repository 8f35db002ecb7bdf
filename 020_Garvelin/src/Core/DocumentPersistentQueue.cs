/*
 * Keeps Document items in a file-backed queue by turning each into a flat serializable record on
 * Enqueue and building a new Document from the record on Dequeue, enumeration and CopyTo. The
 * constructor wires a FilePersistentQueue to the real file system and the application's
 * serialization service, and Count, SyncRoot and IsSynchronized forward straight to that inner
 * queue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Components.Storage.Queues;

namespace Garvelin.Core
{
    public class DocumentPersistentQueue : IPersistentQueue<Document>
    {
        private readonly IPersistentQueue<SerializableDocument> _persistentQueue;

        /// <summary>
        /// Flat record holding only the Document fields that are persisted.
        /// </summary>
        [Serializable]
        private class SerializableDocument
        {
            public string Category { get; set; }
            public string DocumentRoot { get; set; }
            public string CategoryLocation { get; set; }
            public string FullPath { get; set; }
            public DocumentStatus Status { get; set; }
        }

        public DocumentPersistentQueue(string path, string name)
        {
            var serialization = UIContext.Actx.GetService<ISerializationService>(false);
            IFileSystem fileSystem = new FileSystem();
            _persistentQueue = new FilePersistentQueue<SerializableDocument>(path, name, serialization, fileSystem);
        }

        #region IPersistentQueue

        /// <summary>
        /// Count, SyncRoot and IsSynchronized come from the inner queue, which is an ICollection as
        /// every IPersistentQueue is.
        /// </summary>
        public int Count => _persistentQueue.Count;

        public object SyncRoot => _persistentQueue.SyncRoot;

        public bool IsSynchronized => _persistentQueue.IsSynchronized;

        public void CopyTo(Array array, int index)
        {
            var toConvert = _persistentQueue.Select(i => TranslateBack(i));
            // The items are turned into a Document array first, so Array.CopyTo puts Documents
            // into the target rather than stored records.
            var doc = toConvert.ToArray();
            doc.CopyTo(array, index);
        }

        public Document Dequeue() => TranslateBack(_persistentQueue.Dequeue());

        public void Enqueue(Document item)
        {
            var queueItem = Translate(item);
            _persistentQueue.Enqueue(queueItem);
        }

        public IEnumerator<Document> GetEnumerator()
        {
            // This projection is lazy, and each step builds a fresh Document, so changes to an
            // enumerated item are not written back to the queue.
            var toConvert = _persistentQueue.Select(i => TranslateBack(i));
            return toConvert.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();

        private SerializableDocument Translate(Document document)
        {
            var documentRoot = string.Empty;

            // The root is the part of FullPath before the first occurrence of CategoryLocation.
            // For example, FullPath "/docs/Root/Sales/a.pdf" with CategoryLocation "Sales" gives
            // "/docs/Root/". With an empty path or no match the root stays empty, and the incoming
            // document's own DocumentRoot is never read.
            if (!string.IsNullOrEmpty(document.FullPath) && document.FullPath.Contains(document.CategoryLocation))
            {
                documentRoot = document.FullPath.Split(new string[] { document.CategoryLocation }, StringSplitOptions.None)[0];
            }

            return new SerializableDocument
            {
                Category = document.Category,
                DocumentRoot = documentRoot,
                CategoryLocation = document.CategoryLocation,
                FullPath = document.FullPath,
                Status = document.Status
            };
        }

        private Document TranslateBack(SerializableDocument serializableDocument) => new(
            serializableDocument.Category,
            serializableDocument.DocumentRoot,
            serializableDocument.CategoryLocation,
            serializableDocument.FullPath,
            serializableDocument.Status);

        #endregion
    }
}
