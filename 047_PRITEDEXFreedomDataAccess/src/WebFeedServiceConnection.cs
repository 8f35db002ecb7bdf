/*
 * Wraps the FeedService web service proxy. Each data call first logs in to get a new auth code,
 * then passes that code to the service, or sends it as an AuthCode HTTP header for direct
 * downloads. Logging in needs an internet connection and throws InvalidOperationException when
 * offline. Dispose releases the proxy.
 */
using System;
using System.Net;
using System.Web.Services.Protocols;
using PRITEDEX.Freedom.DataAccess.Feed;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Settings;
using Garvelin.Common;
using Garvelin.Security;

namespace PRITEDEX.Freedom.DataAccess
{
	public class WebFeedServiceConnection : IDisposable
	{
		#region Fields

		private readonly FeedService _feedservice;
		private string _authCode;
		private const string FEED_SERVICE_URL_LIVE = "http://update.example/update.svc";

		#endregion

		#region Constructor

		public WebFeedServiceConnection()
		{
			_feedservice = new FeedService
			{
				AllowAutoRedirect = true
			};
			_authCode = string.Empty;
		}

		#endregion

		#region Properties

		public bool IsInternetConnected
		{
			get
			{
				return Garvelin.Common.SystemReporter.NetworkInfo.IsConnectedToTheInternet();
			}
		}

		public string AuthCode
		{
			// Reading this property performs a full login, including a network call, and throws
			// when offline.
			get { Login(); return _authCode; }
		}

		#endregion // Properties

		#region Methods

		public void Dispose()
		{
			_feedservice.Dispose();
		}


		private bool Login()
		{
			if (!IsInternetConnected)
				throw new InvalidOperationException("Cannot connect to server as user is offline.");

			// Cleared first, so a failed Auth call leaves no earlier code behind.
			_authCode = "";

			var request = new Domain.LoginRequest
			{
				Email = ApplicationSettings.Current.EmailAddress,
				Password = "password"
			};

			request.Firstname = ApplicationSettings.Current.FirstName ?? "";
			request.Lastname = ApplicationSettings.Current.LastName ?? "";
			request.RegistryValue = DeviceSecurityInfo.Load().Hash;
			request.DeviceId = SecurityService.DeviceId;

			Feed.LoginRequest req = new Feed.LoginRequest();
			// The domain request is serialised to base64, encrypted by SecurityService, and sent
			// as Compressed in the proxy's request type.
			string base64 = request.CreateBase64();
			req.Compressed = SecurityService.GlobalEncryptOldData(base64);
			_authCode = _feedservice.Auth(req);

			// An empty code counts as a failed login; CanLogIn returns this result.
			return _authCode.Length > 0;
		}

		public byte[] DownloadFeed(string url)
		{
			Login();
			var client = new WebClient { Headers = { { "AuthCode", _authCode } } };
			return client.DownloadData(url);
		}

		public string GetLatestNOTAMS(int lastrecord)
		{
			Login();
			return _feedservice.NOTAMUpdate(_authCode, lastrecord, true);
		}

		public SubscriptionList GetSubscriptions()
		{
			Login();
			return _feedservice.MySubscriptions(_authCode);
		}

		public FeedListType GetFeeds()
		{
			Login();
			return _feedservice.GetFeeds(_authCode);
		}

		public void SendPasswordReminder(string emailAddress, string firstName, string lastName, string registrationCode)
		{
			// Unlike the other calls, this one does not log in first.
			_feedservice.SendPasswordReminder(emailAddress, firstName, lastName);
		}

		public bool CanLogIn()
		{
			return Login();
		}

		#endregion // Methods
	}
}
