using System.Collections.Generic;

namespace Garvelin.Checklists
{
    /// <summary>
    /// Represents an individual section of a checklist.
    /// </summary>
    public class ChecklistSection
    {
        /// <summary>
        /// Creates an instance of the <see cref="ChecklistSection"/> class.
        /// </summary>
        public ChecklistSection()
        {
            // Items starts as an empty list so AddItem works straight away. A null assigned
            // through the setter would make AddItem throw.
            Items = new List<ChecklistItem>();
        }

        /// <summary>
        /// Gets or sets the title of this checklist section.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets a collection of <see cref="ChecklistItem"/> objects representing each checklist item within this section.
        /// </summary>
        public List<ChecklistItem> Items { get; set; }

        /// <summary>
        /// Adds an item to this section.
        /// </summary>
        /// <param name="name">The item's title</param>
        /// <param name="task">The item's task</param>
        public void AddItem(string name, string task)
        {
            Items.Add(new ChecklistItem(name, task));
        }
    }
}
