namespace Garvelin.Checklists
{
    /// <summary>
    /// Represents an individual item of a checklist: what is checked and what it should read.
    /// </summary>
    public class ChecklistItem
    {
        /// <summary>
        /// Creates an empty instance of the <see cref="ChecklistItem"/> class.
        /// </summary>
        public ChecklistItem()
        {
        }

        /// <summary>
        /// Creates an instance of the <see cref="ChecklistItem"/> class.
        /// </summary>
        /// <param name="name">The item's title</param>
        /// <param name="task">The item's task</param>
        public ChecklistItem(string name, string task)
        {
            Name = name;
            Task = task;
        }

        /// <summary>
        /// Gets or sets the item's title.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the item's task.
        /// </summary>
        public string Task { get; set; }
    }
}
