namespace Garvelin.Core
{
	/// <summary>
	/// Per-user choice of whether a tracked user's label is drawn. A user nobody has chosen for
	/// follows the ShowUserLabels setting; Reset makes every user follow it again.
	/// </summary>
	public class UserTrackingLabelFilter : UserTrackingFilter
	{
		public new static readonly UserTrackingLabelFilter Instance = new UserTrackingLabelFilter();

		private UserTrackingLabelFilter()
		{
		}

		protected override bool DefaultFilter
		{
			get { return SettingsManager.ShowUserLabels; }
		}
	}
}
