/*
 * Holds what is known about one downloadable product from a feed: its identity, type, version,
 * location, sizes, checksum and approval flags. Most values are fixed at construction; only
 * Downloaded, DownloadedSize and IsApproved can be changed later.
 */
using System;
using Garvelin.Components.Common;
using System.IO;
using Garvelin.Components.Common.Extensions;

namespace PRITEDEX.Freedom.Domain
{
    public class ProductDownload
    {
        #region Fields

        private string _identity;
        private FeedItemType _type;
        private Version _version;
        private DateTime _versionDate;
        private DateTime _downloaded;
        private DateTime _expiry;
        private string _path;
        private string _url;
        private long _totalSize;
        private long _downloadSize;
        private string _md5;
        private bool _isApproved;
        private bool _isMandatory;
        private string _customAction;

        #endregion

        #region Constructors

        /// <summary>
        /// No argument is checked, and nulls are stored as given. Expiry comes after downloaded in
        /// the parameter order.
        /// </summary>
        public ProductDownload(String identity, FeedItemType type, Version version, DateTime versionDate, DateTime downloaded, DateTime expiry, String path, String url, Int64 totalSize, Int64 downloadSize, String md5, Boolean isApproved, Boolean isMandatory, String customAction)
        {
            _identity = identity;
            _type = type;
            _version = version;
            _versionDate = versionDate;
            _downloaded = downloaded;
            _path = path;
            _url = url;
            _totalSize = totalSize;
            _downloadSize = downloadSize;
            _md5 = md5;
            _expiry = expiry;
            _isApproved = isApproved;
            _isMandatory = isMandatory;
            _customAction = customAction;
        }

        #endregion

        #region Properties

        public String Identity
        {
            get { return _identity; }
        }

        public FeedItemType Type
        {
            get { return _type; }
        }

        public Version Version
        {
            get { return _version; }
        }

        public DateTime VersionDate
        {
            get { return _versionDate; }
        }

        public DateTime Downloaded
        {
            get { return _downloaded; }
            set { _downloaded = value; }
        }

        public DateTime Expiry
        {
            get { return _expiry; }
        }

        public String Path
        {
            get { return _path; }
        }

        public String URL
        {
            get { return _url; }
        }

        public Int64 TotalSize
        {
            get { return _totalSize; }
        }

        /// <summary>
        /// Settable, unlike TotalSize, which keeps its constructed value.
        /// </summary>
        public Int64 DownloadedSize
        {
            get { return _downloadSize; }
            set { _downloadSize = value; }
        }

        public String MD5
        {
            get { return _md5; }
        }

        public Boolean IsApproved
        {
            // Mandatory downloads always read as approved. When _isMandatory is true, setting
            // IsApproved to false has no visible effect.
            get { return _isApproved | _isMandatory; }
            set { _isApproved = value; }
        }

        public Boolean IsMandatory
        {
            get { return _isMandatory; }
        }

        public String CustomAction
        {
            get
            {
                // Never returns null: a missing custom action reads as an empty string.
                if (_customAction == null)
                {
                    return string.Empty;
                }

                return _customAction;
            }
        }
        #endregion
    }
}
