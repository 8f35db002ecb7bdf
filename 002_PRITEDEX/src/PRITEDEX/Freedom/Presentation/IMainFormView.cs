namespace PRITEDEX.Freedom.Presentation
{
    /// <summary>
    /// Main screen; redraws the pilot details when told to.
    /// </summary>
    public interface IMainFormView
    {
        #region Methods
        /// <summary>
        /// Tells the View to update its display for Pilot information
        /// </summary>
        void UpdateUserInfo();
        #endregion
    }
}
