using System.Collections.Generic;

namespace Garvelin.Checklists
{
    /// <summary>
    /// Represents a checklist: a titled, ordered list of sections, saved as one XML file.
    /// </summary>
    public class Checklist
    {
        /// <summary>
        /// Creates an instance of the <see cref="Checklist"/> class.
        /// </summary>
        public Checklist()
        {
            Sections = new List<ChecklistSection>();
        }

        /// <summary>
        /// Gets or sets the title of this checklist (also its file name).
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the position of this checklist within its group.
        /// </summary>
        public int Order { get; set; }

        /// <summary>
        /// Gets or sets a collection of <see cref="ChecklistSection"/> objects representing each section of this checklist.
        /// </summary>
        public List<ChecklistSection> Sections { get; set; }

        /// <summary>
        /// Removes the sections that hold no items.
        /// </summary>
        public void RemoveEmptySections()
        {
            Sections.RemoveAll(section => section.Items == null || section.Items.Count == 0);
        }
    }
}
