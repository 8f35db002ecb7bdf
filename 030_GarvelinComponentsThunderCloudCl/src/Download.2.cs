/*
 * Describes one download by URL and request parameters, carries the target file name, path and
 * feed, and passes progress and abort changes on to subscribers through events.
 */
using System.Collections.Specialized;
using Garvelin.Components.ThunderCloud.Client.SubscriptionInfo;
using System;

namespace Garvelin.Components.ThunderCloud.Client
{
	public class Download
	{
		public Download(string url, NameValueCollection requestParams)
		{
			Url = url;
			_requestParams = requestParams;
		}

		public event EventHandler<DownloadProgressEventArgs> Progressed;

		public event EventHandler AbortChanged;
		public string Url { get; }

		public NameValueCollection RequestParams
		{
			get { return _requestParams; }
		}

		public string FileName { get; set; }
		public string FilePath { get; set; }
		public Feed Feed { get; set; }

		public bool Abort
		{
			get { return _abort; }
			set
			{
				// Returning early on an unchanged value means AbortChanged fires only on a real
				// change, so setting true twice in a row raises it once.
				if (_abort == value)
					return;

				_abort = value;

				if (this.AbortChanged != null)
					this.AbortChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Re-raises the progress with this Download as sender, so subscribers see the download
		/// instead of whatever object reported the progress.
		/// </summary>
		internal void OnDownloadProgressed(object sender, DownloadProgressEventArgs args)
		{
			Progressed?.Invoke(this, args);
		}


		private readonly NameValueCollection _requestParams;
		private bool _abort;
	}
}
