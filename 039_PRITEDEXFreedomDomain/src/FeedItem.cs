/*
 * Data-contract record describing one feed entry: identity, type, comments, supported product
 * versions, version, timestamps, download location, checksum, size, custom action and a mandatory
 * flag. The constructor fills everything except Content. All properties are plain get/set with no
 * validation. Only members marked DataMember are serialized, so Content travels outside the
 * contract.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace PRITEDEX.Freedom.Domain
{
	[DataContract]
	public class FeedItem : IFeedItem
	{
		#region Variables declaration

		private string _identity;
		private FeedItemType _type;
		private string _comments;
		/// <summary>
		/// Holds the caller's list as given, so later changes to that list show up here.
		/// </summary>
		private List<ProductVersion>	_supportedProducts;
		private VersionSerializable _version;
		private DateTime _lastUpdated;
		private DateTime	_expiry;
		private string _downloadURL;
		private bool _isMandatory;
		/// <summary>
		/// Not set by the constructor; stays null until assigned.
		/// </summary>
		private byte[] _content;
		private string _md5;
		private long _size;
		private string _customAction;

		#endregion

		#region Constructor

        public FeedItem(string identity, FeedItemType type, string comments, List<ProductVersion> supportedProducts, Version version, DateTime lastUpdated, DateTime expiry, string downloadURL, string md5, string customAction, long size, bool isMandatory)
		{
			this.Identity			= identity;
			this.Type				= type;
			this.Comments			= comments;
			this._supportedProducts	= supportedProducts;
			// The System.Version argument is wrapped in VersionSerializable so the version can
			// take part in the data contract.
			this.Version			= new VersionSerializable(version);
			this.LastUpdated		= lastUpdated;
			this.DownloadURL		= downloadURL;
			this._expiry			= expiry;
			this._isMandatory		= isMandatory;
			this._md5				= md5;
			this._customAction		= customAction;
			this._size				= size;
		}

		#endregion

		#region Property declaration

		[DataMember]
		public string Identity
		{
			get { return _identity; }
			set { _identity = value; }
		}

		[DataMember]
		public FeedItemType Type
		{
			get { return _type; }
			set { _type = value; }
		}

		[DataMember]
		public string Comments
		{
			get { return _comments; }
			set { _comments = value; }
		}

		[DataMember]
		public List<ProductVersion>	SupportedProductVersion
		{
			get { return _supportedProducts; }
			set { _supportedProducts = value; }
		}

		[DataMember]
		public VersionSerializable Version
		{
			get { return _version; }
			set { _version = value; }
		}

		[DataMember]
		public DateTime	LastUpdated
		{
			get { return _lastUpdated; }
			set { _lastUpdated = value; }
		}

		[DataMember]
		public DateTime Expiry
		{
			get { return _expiry; }
			set { _expiry = value; }
		}

		[DataMember]
		public string DownloadURL
		{
			get { return _downloadURL; }
			set { _downloadURL = value; }
		}

		[DataMember]
		public bool IsMandatory
		{
			get { return _isMandatory; }
			set { _isMandatory = value; }
		}

		/// <summary>
		/// Has no DataMember attribute, so DataContractSerializer skips these payload bytes and
		/// serializes only metadata such as MD5 and Size.
		/// </summary>
		public byte[] Content
		{
			get { return _content; }
			set { _content = value; }
		}

		[DataMember]
		public string MD5
		{
			get { return _md5; }
			set { _md5 = value; }
		}

		[DataMember]
		public long Size
		{
			get { return _size; }
			set { _size = value; }
		}

		[DataMember]
		public string CustomAction
		{
			get { return _customAction; }
			set { _customAction = value; }
		}
		#endregion
	}
}
