using System.Collections.Generic;
using PRITEDEX.Freedom.Domain;

namespace Garvelin.Windows.UI.Sidebar
{
    /// <summary>
    /// One titled section of a sectioned table (for example one month of flight logs) and the
    /// logs listed under it.
    /// </summary>
    public class SectionTableEntry
    {
        private readonly List<FlightLog> _entries = new List<FlightLog>();

        public SectionTableEntry(string title)
        {
            Title = title;
        }

        public string Title { get; private set; }

        public IList<FlightLog> Entries
        {
            get { return _entries; }
        }

        public void AddEntry(FlightLog log)
        {
            _entries.Add(log);
        }
    }
}
