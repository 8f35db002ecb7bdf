namespace Garvelin.Components.Storage.Queues
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Abstractions;
    using System.Linq;
    using System.Security;
    using System.Text;
    using Garvelin.Components.Common;

    /// <summary>
    /// Provides a file based persistent <see cref="IPersistentQueue{TItem}"/>.
    /// </summary>
    /// <typeparam name="TItem">The type of item in the queue.</typeparam>
    public class FilePersistentQueue<TItem> : IPersistentQueue<TItem>
    {
        private readonly object _syncRoot = new object();
        private readonly string _cacheFolderPath;
        private readonly string _cacheFilePath;
        private readonly ISerializationService _serializationService;
        private readonly IFileSystem _fileSystem;

        /// <summary>
        /// Initializes a new instance of the <see cref="FilePersistentQueue{TItem}"/> class.
        /// </summary>
        /// <param name="serializationService">The <see cref="ISerializationService"/> used to deserialize/serialize the queue data.</param>
        /// <param name="fileSystem">The <see cref="IFileSystem"/> used to perform IO operations.</param>
        public FilePersistentQueue(ISerializationService serializationService, IFileSystem fileSystem)
            : this(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "PersistentQueues"), typeof(TItem).Name.ToLowerInvariant(), serializationService, fileSystem)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FilePersistentQueue{TItem}"/> class.
        /// </summary>
        /// <param name="path">The root path where the queue data file is persisted.</param>
        /// <param name="name">The name of the queue data file.</param>
        /// <param name="serializationService">The <see cref="ISerializationService"/> used to deserialize/serialize the queue data.</param>
        /// <param name="fileSystem">The <see cref="IFileSystem"/> used to perform IO operations.</param>
        public FilePersistentQueue(string path, string name, ISerializationService serializationService, IFileSystem fileSystem)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException("Parameter cannot be null or empty", nameof(path));
            }

            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Parameter cannot be null or empty", nameof(name));
            }

            _cacheFolderPath = path;
            // The file name is the given name plus ".queue", so the default constructor gives one
            // file per item type name, e.g. "order.queue" for Order.
            _cacheFilePath = Path.Combine(_cacheFolderPath, $"{name}.queue");

            _serializationService = serializationService;
            _fileSystem = fileSystem;
        }

        /// <inheritdoc/>
        public void Enqueue(TItem item)
        {
            // The lock only orders callers sharing this instance; two instances on the same file
            // still read and write it independently.
            lock (_syncRoot)
            {
                var queuedItems = this.RestoreQueueData(true);
                queuedItems.Add(item);
                this.SaveQueueData(queuedItems);
            }
        }

        /// <inheritdoc/>
        public TItem Dequeue()
        {
            lock (_syncRoot)
            {
                // An empty queue returns default(TItem) rather than throwing, so callers cannot
                // tell an empty queue from a stored default value.
                TItem result = default(TItem);
                var queuedItems = this.RestoreQueueData(true);

                if (queuedItems.Count > 0)
                {
                    result = queuedItems[0];
                    queuedItems.RemoveAt(0);
                }

                // Saves even when nothing was removed, which rewrites an empty list to the file
                // when the queue is empty.
                this.SaveQueueData(queuedItems);

                return result;
            }
        }

        /// <inheritdoc/>
        public int Count
        {
            get
            {
                lock (_syncRoot)
                {
                    // Counting loads and deserializes the whole file each time.
                    return this.RestoreQueueData().Count;
                }
            }
        }

        /// <inheritdoc/>
        public object SyncRoot
        {
            get { return _syncRoot; }
        }

        /// <inheritdoc/>
        public bool IsSynchronized
        {
            get { return true; }
        }

        /// <inheritdoc/>
        public void CopyTo(Array array, int index)
        {
            lock (_syncRoot)
            {
                // Copies a snapshot; the array must have room from index onward.
                this.RestoreQueueData().ToArray().CopyTo(array, index);
            }
        }

        /// <inheritdoc/>
        public IEnumerator<TItem> GetEnumerator()
        {
            lock (_syncRoot)
            {
                // The enumerator walks a freshly loaded list, so it is a snapshot and later
                // enqueues or dequeues do not affect it.
                return this.RestoreQueueData().GetEnumerator();
            }
        }

        /// <inheritdoc/>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Rewrites the entire file with the full list; a failed write is passed on to the caller.
        /// </summary>
        private void SaveQueueData(List<TItem> queueData)
        {
            try
            {
                if (!_fileSystem.Directory.Exists(_cacheFolderPath))
                {
                    _fileSystem.Directory.CreateDirectory(_cacheFolderPath);
                }

                // A null list is written as an empty one so the file always holds a list.
                var serialized = _serializationService.SerializeObject(queueData ?? new List<TItem>());
                _fileSystem.File.WriteAllText(_cacheFilePath, serialized, Encoding.UTF8);
            }
            catch (Exception)
            {
                // Failures while saving are passed on to the caller
                throw;
            }
        }

        /// <summary>
        /// Reads the whole queue from the file on every call; the file is the only store, so
        /// nothing is cached in memory between operations. A read or deserialization failure
        /// before a save is passed on to the caller, so an unreadable file is never overwritten
        /// with an empty queue; otherwise it yields an empty list.
        /// </summary>
        private List<TItem> RestoreQueueData(bool beforeSave = false)
        {
            List<TItem> result = null;
            try
            {
                if (_fileSystem.File.Exists(_cacheFilePath))
                {
                    var serialized = _fileSystem.File.ReadAllText(_cacheFilePath, Encoding.UTF8);
                    result = _serializationService.DeserializeObject<List<TItem>>(serialized) ?? new List<TItem>();
                }
            }
            catch (Exception)
            {
                // Failures while restoring for a save are passed on to the caller
                if (beforeSave)
                {
                    throw;
                }
            }

            return result ?? new List<TItem>();
        }
    }
}
