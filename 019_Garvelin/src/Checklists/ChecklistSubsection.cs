using System.Collections.Generic;

namespace Garvelin.Checklists
{
    /// <summary>
    /// Represents an individual subsection of a checklist.
    /// </summary>
    public class ChecklistSubsection
    {
        /// <summary>
        /// Creates an instance of the <see cref="ChecklistSubsection"/> class.
        /// </summary>
        public ChecklistSubsection()
        {
            // Items starts as an empty list so AddItem works straight away. Setting it to null
            // would make AddItem throw.
            Items = new List<ChecklistItem>();
        }

        /// <summary>
        /// Gets or sets a collection of <see cref="ChecklistItem"/> objects representing each checklist item within this subsection.
        /// </summary>
        public List<ChecklistItem> Items { get; set; }

        /// <summary>
        /// Adds an item to this subsection.
        /// </summary>
        /// <param name="name">The item's title</param>
        /// <param name="task">The item's task</param>
        public void AddItem(string name, string task)
        {
            Items.Add(new ChecklistItem(name, task));
        }
    }
}
