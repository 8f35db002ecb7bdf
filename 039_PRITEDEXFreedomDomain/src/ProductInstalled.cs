/*
 * Records an installed product and exposes it as a listable item. Identity, type, expiry, status
 * and install time are fixed at construction, while version, size, file list, custom action and
 * the mandatory flag stay settable.
 */
using System;
using System.Collections.Generic;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Domain
{
	public class ProductInstalled : IListableItem
	{
		#region Fields

		private string _identity;
		private FeedItemType _type;
		private DateTime _expiry;
        private ProductUpdateStatus _status;
	    private DateTime _installed;
		/// <summary>
		/// Starts as an empty string rather than null.
		/// </summary>
		private string _additionalText = string.Empty;

		#endregion

        #region Constructors

        public ProductInstalled(string identity, FeedItemType type, Version version, DateTime versionDate, DateTime expiry, ProductUpdateStatus status, UInt64 size, IList<String> fileList, String customAction, DateTime installed, Boolean isMandatory)
        {
            _identity = identity;
            _type = type;
            Version = version;
            VersionDate = versionDate;
            _expiry = expiry;
            _status = status;
            Size = size;
            Files = fileList;
            CustomAction = customAction;
            _installed = installed;
			IsMandatory = isMandatory;
        }

        #endregion

        #region Properties

		public string Identity
        {
            get { return _identity; }
        }

		public FeedItemType Type
        {
            get { return _type; }
        }

		public Version Version {get; set;}

		public DateTime VersionDate {get;set;}

		public DateTime Expiry
        {
            get { return _expiry; }
        }

		public ProductUpdateStatus Status
        {
            get { return _status; }
        }

        /// <summary>
        /// size on disk
        /// </summary>
		public UInt64 Size {get; set;}

		public IList<String> Files {get; set;}

		public String CustomAction {get; set;}

        public DateTime Installed
        {
            get { return _installed; }
        }

        #region IListableItem Members

        public int Id
        {
            get { throw new NotImplementedException(); }
        }

        public string Text
        {
            get { return Identity; }
            // The setter is ignored, so Text always shows Identity.
            set {}
        }

        public bool State
        {
            // Computed on each read against local time, so the item turns false as soon as its
            // expiry passes, with no update needed.
            get { return DateTime.Now < _expiry;  }            
            set {}
        }

        public string AdditionalText
        {
            get { return _additionalText; }
            set { _additionalText = value; }
        } 

        public bool IsMandatory
	    {
	        get;
	        set;
	    }

        #endregion

		#endregion

		public override String ToString()
		{
			// Returns the same value as Text.
			return Identity;
		}
	}
}
