namespace PRITEDEX.Freedom.Service
{
    /// <summary>
    /// The contract for syncing with the server.
    /// </summary>
    public interface ISynchronisationService
    {
        /// <summary>
        /// Performs a synchronisation with the remote Freedom server.
        /// </summary>
        void Synchronise();
    }
}
