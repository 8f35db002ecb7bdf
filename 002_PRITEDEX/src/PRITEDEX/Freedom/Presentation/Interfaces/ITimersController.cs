namespace PRITEDEX.Freedom.Presentation.Interfaces
{
    /// <summary>
    /// Represents a controller that is responsible for timers.
    /// </summary>
    public interface ITimersController
    {
        #region Public Methods
        /// <summary>
        /// Suspends the timers.
        /// </summary>
        void SuspendTimers();

        /// <summary>
        /// Resumes the timers.
        /// </summary>
        void ResumeTimers();
        #endregion Public Methods
    }
}
