using System;
using System.Collections.Specialized;
using System.Linq;

namespace Garvelin.Components.Video
{
    /// <summary>
    /// Provides a simple fluent builder interface for creating a collection of query parameters to pass to the garvelin videoserving service url.
    /// </summary>
    internal sealed class VideoServiceUrlQueryBuilder
    {
        private readonly NameValueCollection _queryParams;

        /// <summary>
        /// Starts a new <see cref="VideoServiceUrlQueryBuilder"/> instance.
        /// </summary>
        public static VideoServiceUrlQueryBuilder Start()
        {
            return new VideoServiceUrlQueryBuilder();
        }

        /// <summary>
        /// Adds an organisationId to the list of parameters.
        /// </summary>
        /// <param name="id">The related guid.</param>
        public VideoServiceUrlQueryBuilder AddOrganisationId(Guid id)
        {
            UpsertParameter("organisationId", id);
            return this;
        }

        /// <summary>
        /// Adds an operationId to the list of parameters.
        /// </summary>
        /// <param name="id">The related guid.</param>
        public VideoServiceUrlQueryBuilder AddOperationId(Guid id)
        {
            UpsertParameter("operationId", id);
            return this;
        }

        /// <summary>
        /// Adds an assetId to the list of parameters.
        /// </summary>
        /// <param name="id">The related guid.</param>
        public VideoServiceUrlQueryBuilder AddAssetId(Guid id)
        {
            UpsertParameter("assetId", id);
            return this;
        }

        /// <summary>
        /// Adds an pageNumber to the list of parameters.
        /// </summary>
        /// <param name="index">The related index for a paged dataset (0 based index).</param>
        public VideoServiceUrlQueryBuilder AddPageNumber(int index)
        {
            // Page numbers of zero or below are left out, so the service gets no pageNumber and
            // falls back to its own default; for example index 0 adds nothing, index 3 adds
            // pageNumber=3.
            if (index > 0)
            {
                UpsertParameter("pageNumber", index);
            }
            return this;
        }

        /// <summary>
        /// Adds an pageSize to the list of parameters.
        /// </summary>
        /// <param name="size">The related size of a paged dataset:</param>
        public VideoServiceUrlQueryBuilder AddPageSize(int size)
        {
            // A size of zero or below is left out rather than sent, so the service chooses the
            // page size.
            if (size > 0)
            {
                UpsertParameter("pageSize", size);
            }
            return this;
        }

        /// <summary>
        /// Adds a video recording key to the list of parameters.
        /// </summary>
        /// <param name="itemKey">The related recording key.</param>
        public VideoServiceUrlQueryBuilder AddVideoRecordingKey(string itemKey)
        {
            UpsertParameter("itemKey", itemKey);
            return this;
        }

        /// <summary>
        /// Adds a sort key to the list of parameters.
        /// </summary>
        /// <param name="propertyName">The name of the property to sort by.</param>
        public VideoServiceUrlQueryBuilder AddSortByKey(string propertyName)
        {
            // A null or empty name adds no sortBy, which also leaves any earlier sortBy value in
            // place.
            if (string.IsNullOrEmpty(propertyName))
            {
                return this;
            }
            UpsertParameter("sortBy", propertyName);
            return this;
        }

        /// <summary>
        /// Adds sorting specifiers to the list of parameters.
        /// </summary>
        /// <param name="desc">The sorting specifier.</param>
        public VideoServiceUrlQueryBuilder AddSortDesc(bool desc)
        {
            // Always written, so desc=False is sent even when no sortBy was added.
            UpsertParameter("desc", desc);
            return this;
        }

        /// <summary>
        /// Outputs all aggregated query parameters as a NameValueCollection.
        /// </summary>
        public NameValueCollection Build()
        {
            // Returns the live collection, not a copy, so later builder calls still change what
            // the caller holds.
            return _queryParams;
        }

        /// <summary>
        /// Private so that instances are only created through Start.
        /// </summary>
        private VideoServiceUrlQueryBuilder()
        {
            _queryParams = new NameValueCollection();
        }

        // Adds a new parameter to the query string. If the parameter already exists, it's value will be updated.
        private void UpsertParameter(string key, object value)
        {
            // Setting rather than adding keeps one value per key; NameValueCollection.Add on an
            // existing key would join both values with a comma. A null value throws here because
            // ToString is called on it.
            if (_queryParams.AllKeys.Contains(key))
                _queryParams[key] = value.ToString();
            else
                _queryParams.Add(key, value.ToString());
        }
    }
}
