namespace PRITEDEX.Freedom.Presentation
{
    /// <summary>
    /// Pilot details can be read and written; RegCode can only be set.
    /// </summary>
    public interface IUserOptionsView
    {
        #region Properties
        string FirstName { get; set; }
        string LastName { get; set; }
        string Email { get; set; }
        string Telephone { get; set; }
        /// <summary>
        /// Write-only, so the view can show it but presenters cannot read it back.
        /// </summary>
        string RegCode { set; }
        #endregion

        #region Methods
        /// <summary>
        /// Dummy method to propagate the new values.
        /// </summary>
        void PilotInfoChanged();
        #endregion
    }
}
