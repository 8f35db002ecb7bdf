using System.Collections.Generic;
using Garvelin.Components.ThunderCloud.Client.SubscriptionInfo;

namespace Garvelin.Components.ThunderCloud.Client
{
	/// <summary>
	/// Represents the current status of an uploaded log file.
	/// </summary>
	public enum LogfileUploadStatus
	{
		/// <summary>
		/// File sent successfully.
		/// </summary>
		OK,

		/// <summary>
		/// File is too large.
		/// </summary>
		TooLarge,

		/// <summary>
		/// File was not found.
		/// </summary>
		NotFound,

		/// <summary>
		/// Error reading from the file.
		/// </summary>
		ReadError,

		/// <summary>
		/// The result of the upload is not known.
		/// </summary>
		Unknown
	}

	/// <summary>
	/// Represent services that communicate typed requests and responses with ThunderCloud.
	/// </summary>
	public interface IThunderCloudService
	{
		/// <summary>
		/// Lists feeds that can be fetched without signing in.
		/// </summary>
		IList<Feed> GetAnonymousFeeds();
		/// <summary>
		/// Limits anonymous feeds to those offered for the given app name and version.
		/// </summary>
		IList<Feed> GetAnonymousFeeds(string appName, string version);
		/// <summary>
		/// Looks up a single anonymous feed by file name, for the given app and version.
		/// </summary>
		Feed GetAnonymousFeed(string fileName, string appName, string version);

	    /// <summary>
	    /// Page where users reset a forgotten password.
	    /// </summary>
	    string ForgottenPasswordUrl { get; }

        /// <summary>
        /// Registers a new account and blocks until the response arrives. Marketing email is opted
        /// out unless emailOptOut is false.
        /// </summary>
        CreateUserResponse CreateUserAccount(string username,
                                                               string password,
                                                               string email,
                                                               string title,
                                                               string firstName,
                                                               string familyName,
                                                               UserSex sex,
                                                               string phone,
                                                               string licence,
                                                               string countryCode,
                                                               bool emailOptOut = true);

        /// <summary>
        /// Non-blocking form of CreateUserAccount; completedAction receives the response.
        /// </summary>
        void CreateUserAccountAsync(System.Action<CreateUserResponse> completedAction,
                                                      string username,
                                                      string password,
                                                      string email,
                                                      string title,
                                                      string firstName,
                                                      string familyName,
                                                      UserSex sex,
                                                      string phone,
                                                      string licence,
                                                      string countryCode,
                                                      bool emailOptOut = true);


	    /// <summary>
	    /// Fetches peer details for several users at once; the callback receives the list only.
	    /// </summary>
	    void GetUserDetailsAsync(IEnumerable<int> userIds, System.Action<PeerUserInfoList> completedAction);

		/// <summary>
		/// Same request as above, with the list wrapped in a result so failures can be told apart
		/// from empty data.
		/// </summary>
		void GetUserDetailsAsync(IEnumerable<int> userIds, System.Action<ThunderCloudServiceResult<PeerUserInfoList>> completedAction);


		/// <summary>
		/// Fetches details for trackers, which are identified by strings rather than integer user
		/// ids.
		/// </summary>
		void GetTrackerDetailsAsync(IEnumerable<string> trackerIds, System.Action<TrackerInfoList> completedAction);

		/// <summary>
		/// Sets or removes a user's captain (super user) privileges asynchronously.
		/// </summary>
		/// <param name="userId">The user id of the user whose privileges are being set.</param>
		/// <param name="superuser">Whether to assign the given user captain (super user) privileges.</param>
		/// <param name="resultCallback">Action performed when the operation succeeds or errors.</param>
		void SetAsSuperuserAsync(int userId, bool superuser, System.Action<ThunderCloudResponse> resultCallback);

		/// <summary>
		/// Gets the given user's captain (super user) privileges asynchronously.
		/// </summary>
		/// <param name="userId">The user id of the user whose superuser status is being retrieved.</param>
		/// <param name="resultCallback">Action performed when the operation succeeds or errors.</param>
		void GetSuperuserAsync(int userId, System.Action<ThunderCloudResponse> resultCallback);

		/// <summary>
		/// Sets the user title, alias, or other name asynchronously.
		/// User titles are now known as user alias.
		/// </summary>
		/// <param name="alias">The user's alias or user title.</param>
		/// <param name="resultCallback">Action performed when the operation succeeds or errors.</param>
		void SetAliasAsync(string alias, System.Action<ThunderCloudResponse> resultCallback);

		/// <summary>
		/// Sets the image used to identify the user in ATAK asynchronously.
		/// </summary>
		/// <param name="imageName">Thesigned URL for the image uploaded to S3.</param>
		/// <param name="resultCallback">Action performed when the operation succeeds or errors.</param>
		void SetUserIconAsync(string imageName, System.Action<ThunderCloudResponse> resultCallback);

		/// <summary>
		/// Gets the folders and files available for the user asynchronously.
		/// </summary>
		/// <param name="resultCallback">An action performed when the operation completes or fails.</param>
		void GetBreadcrumbsAsync(System.Action<ThunderCloudResponse> resultCallback);

		/// <summary>
		/// Gets the user's private filesets asynchronously.
		/// </summary>
		/// <param name="resultCallback">An action performed when the operation completes or fails.</param>
		/// <param name="isCivil">Whether to get civil or milspec filesets</param>
		/// <param name="category">Optional. The type of filesets to retrieve: chartsync or filesync.</param>
		void GetUserFilesetsAsync(System.Action<UserFilesets> resultCallback, bool isCivil, string category = null);

		/// <summary>
		/// Gets the user's private filesets.
		/// </summary>
		/// <param name="isCivil">Whether to get civil or milspec file sets</param>
		/// <param name="category">Optional. The type of filesets to retrieve: chartsync or filesync.</param>
		/// <returns>The user file sets.</returns>
		UserFilesets GetUserFilesets(bool isCivil, string category);

		/// <summary>
		/// The URL used on the server to determine how to handle the user file requests.
		/// </summary>
		string UserFileHandlerUrl { get; }

		/// <summary>
		/// The URL used on the server to determine how to handle the upload file requests.
		/// </summary>
		string UploadFileHandlerUrl { get; }

		/// <summary>
		/// The URL used on the server to determine how to handle the upload route file requests.
		/// </summary>
		string UploadRouteHandlerUrl { get; }

		/// <summary>
		/// Shares the given user file.
		/// </summary>
		/// <param name="category">The collection of the object: Reference Point, Map,Route, Dropped Draw, Data Package, Video Feed, Track, Alert.</param>
		/// <param name="categoryLocation">The location based on the Category to share from the absolute root path e.g.(charts/fileset or dprctl/filesets/files/).</param>
		/// <param name="filename">The filename of the object to be shared.</param>
		/// <param name="permanentFail">Whether the failure is permanent and no chance of success.</param>
		/// <returns>Whether the sharing succeeded.</returns>
		bool ShareUserFile(string category, string categoryLocation, string filename, out bool permanentFail);
        /// <summary>
        /// Deletes a user file asynchronously.
        /// </summary>
        /// <param name="category">The collection of the object: Reference Point, Map,Route, Dropped Draw, Data Package, Video Feed, Track, Alert.</param>
        /// <param name="path">The relative path to the file.</param>
        /// <param name="filename">The filename of the object to be deleted.</param>
        /// <param name="completeCallback">Action performed when the operation succeeds or errors.</param>
		void DeleteFileAsync(string category, string path, string filename, System.Action<ThunderCloudResponse> completeCallback);

		/// <summary>
		/// Deletes a user file requested.
		/// </summary>
		/// <param name="category">The collection of the object: Reference Point, Map,Route, Dropped Draw, Data Package, Video Feed, Track, Alert.</param>
		/// <param name="path">The relative path to the file.</param>
		/// <param name="filename">The filename of the object to be deleted.</param>
		ThunderCloudResponse DeleteFile(string category, string path, string filename);

		/// <summary>
		/// Renames the given a user file requested asynchronously.
		/// </summary>
		/// <param name="category">The collection of the object: Reference Point, Map, Route, Dropped Draw, Data Package, Video Feed, Track, Alert.</param>
		/// <param name="categoryLocation">The location based on the Category to share from the absolute root path e.g.(charts/fileset or dprctl/filesets/files/).</param>
		/// <param name="filename">The filename of the object to be renamed.</param>
		/// <param name="newFilename">The new filename to be set on the object.</param>
		/// <param name="resultCallback">Action performed when the operation succeeds or errors.</param>
		void RenameUserFileAsync(string category, string categoryLocation, string filename, string newFilename, System.Action<ThunderCloudResponse> resultCallback);

		/// <summary>
		/// Moves the given user file synchronously.
		/// </summary>
		bool MoveUserFile(string category, string categoryLocation, string filename, string newPath);

		/// <summary>
		/// Uploads the log file asynchronously.
		/// </summary>
		/// <param name="userId">The user's id.</param>
		/// <param name="appName">The application used to generate the log file being uploaded.</param>
		/// <param name="caption">The caption for the log file when they access it in the web portal.</param>
		/// <param name="logfileUploadedAction">The action performed when the upload succeeds or errors.</param>
		void UploadLogFileAsync(string userId, string appName, string caption, System.Action<LogfileUploadStatus> logfileUploadedAction);

		#region Points of Interest

		/// <summary>
		/// Retrieves a team shared point of interest list.
		/// </summary>
		/// <param name="groupId">The id of the group to get a list of POIs for.</param>
		/// <param name="resultCallback">Action performed when the operation succeeds or errors.</param>
		void GetSharedPointsOfInterestXmlAsync3(int groupId, System.Action<string> resultCallback);

		/// <summary>
		/// Retrieves a team shared point of interest list.
		/// </summary>
		/// <param name="groupId">The id of the group to get a list of POIs for.</param>
		string GetSharedPointsOfInterestXml3(int groupId);


		/// <summary>
		/// Retrieves the shared moving point of interest list asynchronously.
		/// </summary>
		/// <param name="resultCallback">Action performed when the operation succeeds or errors.</param>
		void GetSharedMovingPointsOfInterestXmlAsync3(System.Action<string> resultCallback);

		/// <summary>
		/// Retrieves the shared moving point of interest list.
		/// </summary>
		string GetSharedMovingPointsOfInterestXml3();

		/// <summary>
		/// Retrieves a user point of interest list.
		/// </summary>
		/// <param name="resultCallback">Action performed when the operation succeeds or errors.</param>
		void GetUserPointsOfInterestXmlAsync2(System.Action<ThunderCloudResponse> resultCallback);

		/// <summary>
		/// Retrieves a user point of interest list.
		/// </summary>
		ThunderCloudResponse GetUserPointsOfInterestXml2();


		/// <summary>
		/// Shares a team point of interest list.
		/// </summary>
		/// <param name="groupId">The id of the group being given ownership of the POI list.</param>
		/// <param name="poiXml">XML string of POIs to send to the server.</param>
		/// <param name="completeCallback">Action performed when the operation succeeds or errors.</param>
		void SharePointsOfInterestXmlAsync3(int groupId, string poiXml, System.Action<ThunderCloudResponse> completeCallback);

		/// <summary>
		/// Shares a team point of interest list.
		/// </summary>
		/// <param name="groupId">The id of the group being given ownership of the POI list.</param>
		/// <param name="poiXml">XML string of POIs to send to the server.</param>
		ThunderCloudResponse SharePointsOfInterestXml3(int groupId, string poiXml);

		/// <summary>
		/// Uploads the user's POI list asynchronously.
		/// </summary>
		/// <param name="poiXml">The POI XML to be uploaded.</param>
		/// <param name="completeCallback">The action performed when the uploading operation successfully or errors out.</param>
		void UploadUserPointsOfInterestXmlAsync2(string poiXml, System.Action<ThunderCloudResponse> completeCallback);

		/// <summary>
		/// Uploads the user's POI list.
		/// </summary>
		/// <param name="poiXml">The POI XML to be uploaded.</param>
		/// <returns>The response returned from the uploading operation.</returns>
		ThunderCloudResponse UploadUserPointsOfInterestXml2(string poiXml);

		#endregion

		#region User Subscriptions

		/// <summary>
		/// Gets the subscriptions a user is authorised to download in synchronous blocking mode.
		/// </summary>
		/// <returns>Returns the feeds and some group and user information.</returns>
		UserSubscriptions GetUserSubscriptions();

		/// <summary>
		/// Gets the subscriptions a user is authorised to download in asynchronous non-blocking mode.
		/// </summary>
		/// <param name="visibleOnAwareOnly">Whether to only return subscriptions with a visibility level of AWARE.</param>
		/// <param name="resultCallback">Action performed on completion of the request.</param>
		void GetUserSubscriptionsAsync(bool visibleOnAwareOnly, System.Action<UserSubscriptions> resultCallback);

		#endregion

		/// <summary>
		/// Gets the user's current group info asynchronously.
		/// </summary>
		/// <param name="resultCallback">Action performed when the operation succeeds or errors.</param>
		/// <param name="groupTypeId">The type of group for which you would like group information.</param>
		void GetGroupInfoAsync(System.Action<ThunderCloudResponse> resultCallback, int groupTypeId=-1);

		/// <summary>
		/// groupList is passed as a single string, not as a collection of ids.
		/// </summary>
		void GetGroupMembershipAsync(string groupList, System.Action<GroupMembership> resultCallback);

		/// <summary>
		/// A null parentId asks for groups without a parent level.
		/// </summary>
		void GetUserGroupCollectionAsync(int? parentId, System.Action<UserGroupCollection> resultCallback);

		/// <summary>
		/// Gets the user's current supergroup asynchronously.
		/// </summary>
		/// <param name="supergroupId">If the user is assigned to group -2, then the client sends the headquarters group id.</param>
		/// <param name="resultCallback">Action performed when the operation succeeds or errors.</param>
		void GetSupergroupAsync(int supergroupId, System.Action<ThunderCloudResponse> resultCallback);


		/// <summary>
		/// Creates a class (team) inside the given supergroup.
		/// </summary>
		void CreateClassAsync(int supergroupId, string className, System.Action<ThunderCloudResponse> resultCallback);

		/// <summary>
		/// Updates team membership roles asynchronously.
		/// </summary>
		/// <param name="userId">The user id of the member to update.</param>
		/// <param name="superuser">Should the member be the captain.</param>
		/// <param name="classId">The class id to join.</param>
		/// <param name="resultCallback">Action performed when the operation succeeds or errors.</param>
		void SetMemberPropertiesAsync(int userId, bool superuser, int classId, System.Action<ThunderCloudResponse> resultCallback);

		/// <summary>
		/// Gets a supergroup's shared classes for mission sharing asynchronously.
		/// </summary>
		/// <param name="resultCallback">Action performed when the operation succeeds or errors.</param>
		void GetSupergroupSharedClassesAsync(System.Action<ThunderCloudResponse> resultCallback);

		/// <summary>
		/// Gets the user's outstanding group invites.
		/// </summary>
		/// <param name="resultCallback">Action performed when the operation succeeds or errors.</param>
		void GetGroupInvitesAsync(System.Action<ThunderCloudResponse> resultCallback);

		/// <summary>
		/// Accepts or rejects a group invite.
		/// </summary>
		/// <param name="inviteId">The id for the invite, from the list of outstanding invites.</param>
		/// <param name="accept">Whether to accept or reject the invite.</param>
		/// <param name="resultCallback">Action performed when the operation succeeds or errors.</param>
		void ProcessGroupInviteAsync(int inviteId, bool accept, System.Action<ThunderCloudResponse> resultCallback);

		/// <summary>
		/// Sends a group invitation to a user.
		/// </summary>
		/// <param name="recipientId">The unique identifier of the recipient in UserInformation.</param>
		/// <param name="setId">The id of the class/mission being invited to.</param>
		/// <param name="resultCallback">Action performed when the operation succeeds or errors.</param>
		void SendGroupInviteAsync(int recipientId, int setId, System.Action<ThunderCloudResponse> resultCallback);

		/// <summary>
		/// Sends a group invitation to multiple users.
		/// </summary>
		/// <param name="recipientIds">A comma-delimited string of User Ids who should recieve the class/mission invitation.</param>
		/// <param name="setId">The id of the class/mission being invited to.</param>
		/// <param name="resultCallback">Action performed when the operation succeeds or errors.</param>
		void SendGroupInvitesAsync(string recipientIds, int setId, System.Action<ThunderCloudResponse> resultCallback);

		/// <summary>
		/// Gets information on an invite.
		/// </summary>
		/// <param name="recipientId">The user id of the user who received the invite.</param>
		/// <param name="senderId">The user id of the user who sent the invite.</param>
		/// <param name="setId">The class/mission id of the invite.</param>
		/// <param name="resultCallback">Action performed when the operation succeeds or errors.</param>
		void GetInviteInfoAsync(int recipientId, int senderId, int setId, System.Action<ThunderCloudResponse> resultCallback);

		/// <summary>
		/// Creates a mission asynchronously.
		/// </summary>
		/// <param name="supergroupId">The id of the team to associate the mission with.</param>
		/// <param name="missionName">The mission's name.</param>
		/// <param name="className">The name of the team for the mission.</param>
		/// <param name="resultCallback">Action performed when the operation succeeds or errors.</param>
		void CreateMissionAsync(int supergroupId, string missionName, string className, System.Action<ThunderCloudResponse> resultCallback);

		/// <summary>
		/// Creates a mission asynchronously.
		/// </summary>
		/// <param name="supergroupId">The id of the team to associate the mission with.</param>
		/// <param name="missionName">The mission's name.</param>
		/// <param name="folderId">The target folder ID.</param>
		/// <param name="className">The name of the team for the mission.</param>
		/// <param name="resultCallback">Action performed when the operation succeeds or errors.</param>
		void CreateMissionInFolderAsync(int supergroupId, string missionName, int folderId, string className, System.Action<ThunderCloudResponse> resultCallback);

		/// <summary>
		/// Adds a user to a given mission asynchronously.
		/// </summary>
		/// <param name="missionId">The id of the mission to add the user to.</param>
		/// <param name="userId">The user id of the user to add to the mission.</param>
		/// <param name="resultCallback">Action performed when the operation succeeds or errors.</param>
		void AddUserToMissionAsync(int missionId, int userId, System.Action<ThunderCloudResponse> resultCallback);

		/// <summary>
		/// Adds multiple users to a given mission asynchronously.
		/// </summary>
		/// <param name="missionId">The id of the mission to add the users to.</param>
		/// <param name="userIds">The user ids of the users to add to the mission. [|] delimited string of user ids.</param>
		/// <param name="resultCallback">Action performed when the operation succeeds or errors.</param>
		void AddUsersToMissionAsync(int missionId, string userIds, System.Action<ThunderCloudResponse> resultCallback);

		/// <summary>
		/// Adds all users to a given mission asynchronously.
		/// </summary>
		/// <param name="missionId">The id of the mission to add the users to.</param>
		/// <param name="resultCallback">Action performed when the operation succeeds or errors.</param>
		void AddAllUsersToMissionAsync(int missionId, System.Action<ThunderCloudResponse> resultCallback);

		/// <summary>
		/// Removes the user from the given mission with captain privileges asynchronously.
		/// </summary>
		/// <param name="missionId">The mission to remove the user from.</param>
		/// <param name="userId">The user to be removed.</param>
		/// <param name="resultCallback">Action performed when the operation succeeds or errors.</param>
		void RemoveUserFromMissionAsync(int missionId, int userId, System.Action<ThunderCloudResponse> resultCallback);

		/// <summary>
		/// Removes the users from the given mission with captain privileges asynchronously.
		/// </summary>
		/// <param name="missionId">The mission to remove the users from.</param>
		/// <param name="userIds">The users to be removed.</param>
		/// <param name="resultCallback">Action performed when the operation succeeds or errors.</param>
		void RemoveUsersFromMissionAsync(int missionId, string userIds, System.Action<ThunderCloudResponse> resultCallback);

		/// <summary>
		/// Removes all users from the given mission with captain privileges asynchronously.
		/// </summary>
		/// <param name="missionId">The mission to remove the all users from.</param>
		/// <param name="resultCallback">Action performed when the operation succeeds or errors.</param>
		void RemoveAllUsersFromMissionAsync(int missionId, System.Action<ThunderCloudResponse> resultCallback);

		/// <summary>
		/// Renames the mission asynchronously.
		/// </summary>
		/// <param name="superuserId">The user id of the user renaming the mission.</param>
		/// <param name="missionId">The id of the mission being renamed.</param>
		/// <param name="newName">The new name of the mission.</param>
		/// <param name="resultCallback">Action performed when the operation succeeds or errors.</param>
		void RenameMissionAsync(int superuserId, int missionId, string newName, System.Action<ThunderCloudResponse> resultCallback, bool isrestore = false);

		/// <summary>
		/// Creates the top-level mission folder for a class; other folders hang beneath it.
		/// </summary>
		void CreateRootMissionFolderAsync(int classId, System.Action<ThunderCloudResponse> resultCallback);

		/// <summary>
		/// parentFolderId places the new folder in the class's folder tree.
		/// </summary>
		void CreateMissionFolderAsync(int classId, string folderName, int parentFolderId, System.Action<ThunderCloudResponse> resultCallback);

		/// <summary>
		/// Deletes a mission folder by id.
		/// </summary>
		void DeleteMissionFolderAsync(int folderId, System.Action<ThunderCloudResponse> resultCallback);

		/// <summary>
		/// Re-parents a folder within the tree.
		/// </summary>
		void MoveMissionFolderAsync(int folderId, int parentFolderId, System.Action<ThunderCloudResponse> resultCallback);

		/// <summary>
		/// Changes a folder's name; its id and position stay the same.
		/// </summary>
		void RenameMissionFolderAsync(int folderId, string folderName, System.Action<ThunderCloudResponse> resultCallback);

		/// <summary>
		/// Files an existing mission under a folder; classId and missionId must both identify the
		/// mission.
		/// </summary>
		void SetFolderForMissionAsync(int folderId, int classId, int missionId, System.Action<ThunderCloudResponse> resultCallback);

		/// <summary>
		/// Archives the mission for the user's current supergroup asynchronously.
		/// </summary>
		/// <param name="classId">The class id to delete (team).</param>
		/// <param name="missionId">The mission id to archive (will not be able to send data to it).</param>
		/// <param name="resultCallback">Action performed when the operation succeeds or errors.</param>
		void ArchiveMissionAsync(int classId, int missionId, System.Action<ThunderCloudResponse> resultCallback);

		/// <summary>
		/// Restores the mission for the user's current class asynchronously.
		/// </summary>
		/// <param name="classId">The class id to restore (team).</param>
		/// <param name="missionId">The mission id to restore (will be able to send data to it again).</param>
		/// <param name="resultCallback">Action performed when the operation succeeds or errors.</param>
		void RestoreMissionAsync(int classId, int missionId, System.Action<ThunderCloudResponse> resultCallback);

		#region GARS

		/// <summary>
		/// Uploads a Ground Activity Report to ThunderCloud asynchronously.
		/// </summary>
		/// <param name="userId">The user id of the user sending a GAR.</param>
		/// <param name="xml">The Ground Activity Report XML.</param>
		/// <param name="completeCallback">Action performed when the operation succeeds or errors.</param>
		void UploadGARAsync(int userId, string xml, System.Action<ThunderCloudResponse> completeCallback);

		/// <summary>
		/// Uploads a Ground Activity Report to ThunderCloud.
		/// </summary>
		/// <param name="userId">The user id of the user sending a GAR.</param>
		/// <param name="xml">The Ground Activity Report XML.</param>
		/// <returns>The response to the GAR upload, whether it succeeded, and if not what the error was.</returns>
		ThunderCloudResponse UploadGAR(int userId, string xml);

		/// <summary>
		/// Terminates a training GAR asynchronously.
		/// </summary>
		/// <param name="id">The id of the GAR to cancel.</param>
		/// <param name="reason">The reason the GAR is being cancelled.</param>
		/// <param name="completeCallback">Action performed when the operation succeeds or errors.</param>
		void CancelGARAsync(string id, string reason, System.Action<ThunderCloudResponse> completeCallback);

		/// <summary>
		/// Terminates a training GAR.
		/// </summary>
		/// <param name="id">The id of the GAR to cancel.</param>
		/// <param name="reason">The reason the GAR is being cancelled.</param>
		/// <returns>The response to the GAR cancellation, whether it succeeded, and if not what the error was.</returns>
		ThunderCloudResponse CancelGAR(string id, string reason);

		/// <summary>
		/// Gets the current ORBAT asynchronously.
		/// </summary>
		/// <param name="resultCallback">Action performed when the operation succeeds or errors.</param>
		void GetOrbatAsync(System.Action<ThunderCloudResponse> resultCallback);

		/// <summary>
		/// Gets the current situational data asynchronously.
		/// </summary>
		/// <param name="resultCallback">Action performed when the operation succeeds or errors.</param>
		void GetSituationalDataAsync(System.Action<ThunderCloudResponse> resultCallback);

		/// <summary>
		/// Clears the current ControlMeasures data asynchronously.
		/// </summary>
		/// <param name="resultCallback">Action performed when the operation succeeds or errors.</param>
		void DeleteControlMeasuresAsync(System.Action<ThunderCloudResponse> resultCallback);

		#endregion
		/// <summary>
		/// Sends a startup diagnostics event to ThunderCloud.
		/// </summary>
		/// <param name="appName">The name of the app.</param>
		/// <param name="version">The version of the app.</param>
		/// <param name="responseCallback">A callback method to call when success or failure occurs.</param>
		void LogStartupAsync(string appName, string version, System.Action<ThunderCloudResponse> responseCallback);

		/// <summary>
		/// Pings the service to check the connection.
		/// </summary>
		/// <returns>Whether the service connection is valid.</returns>
		bool Ping();
	}
}
