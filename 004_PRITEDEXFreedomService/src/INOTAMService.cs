/*
 * Contract for fetching NOTAMs by id, by region or all at once, and for setting their read state.
 * It also manages a filter list, takes a per-query flag for filtering, and checks for updates.
 */
using PRITEDEX.Freedom.Domain;
using Garvelin.Components.Common;
using System.Collections.Generic;

namespace PRITEDEX.Freedom.Service
{
    public interface INOTAMService
    {
        INOTAM GetNOTAM(int NOTAMId);

        void MarkAsRead(int notamId, bool isRead);

        IList<INOTAM> GetNotamInArea(Region rect, bool doApplyFilters);

        void ClearFilters();

        IList<IFilter> ListFilters();

        void AddFilter(IFilter filter);

        void RemoveFilter(IFilter filter);

        IList<INOTAM> GetAllNotams(bool doApplyFilters);

        void RemoveFilter(string name);

        int CheckForUpdates();
    }
}
