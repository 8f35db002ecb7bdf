/*
 * Contract for updating a named feed while raising progress events.
 */
using PRITEDEX.Freedom.Domain;

namespace PRITEDEX.Freedom.Service
{
    public interface ILiveUpdate
    {
        event ProgressEventHandler Progress;
        void Update(string feedName);
    }
}
