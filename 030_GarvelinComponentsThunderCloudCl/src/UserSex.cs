namespace Garvelin.Components.ThunderCloud.Client
{
	/// <summary>
	/// The sex of the user.
	/// </summary>
      public enum UserSex
      {
         /// <summary>
         /// Male is 0 and Female is 1.
         /// </summary>
         Male,
         Female
      }
}
