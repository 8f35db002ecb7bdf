using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using PRITEDEX.Freedom.Settings;
using Garvelin.IO.Serialisation;

namespace Garvelin.Windows.UI
{
    /// <summary>
    /// The Iridium contacts waypoints can be sent to: a name and a satellite phone number each,
    /// kept in the user's data folder. Opened for editing, contacts can be added and removed.
    /// </summary>
    public class IridiumContactList : Form
    {
        private readonly DataGridView _grid;
        private readonly bool _editable;

        public IridiumContactList(bool editable)
        {
            _editable = editable;

            Text = "Iridium Contacts";
            ShowInTaskbar = false;
            MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(360, 300);

            _grid = new DataGridView
            {
                Bounds = new Rectangle(10, 10, 340, 246),
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                AllowUserToAddRows = editable,
                AllowUserToDeleteRows = editable,
                ReadOnly = !editable,
                RowHeadersVisible = editable,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
            };
            _grid.Columns.Add("Name", "Name");
            _grid.Columns.Add("Number", "Number");
            foreach (var contact in Load().Contacts)
            {
                _grid.Rows.Add(contact.Name, contact.Number);
            }

            var close = new Button { Text = "Close", DialogResult = DialogResult.OK, Bounds = new Rectangle(275, 266, 75, 26), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            Controls.Add(_grid);
            Controls.Add(close);
            CancelButton = close;
        }

        private static string ContactsPath
        {
            get { return Path.Combine(SystemSettings.Current.UserDataDirectory, "IridiumContacts.xml"); }
        }

        private static IridiumContacts Load()
        {
            return File.Exists(ContactsPath) ? XmlSerialisationSupport.DeserialiseFromFile<IridiumContacts>(ContactsPath) ?? new IridiumContacts() : new IridiumContacts();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            if (!_editable)
            {
                return;
            }

            _grid.EndEdit();
            var contacts = new IridiumContacts();
            foreach (DataGridViewRow row in _grid.Rows)
            {
                var name = row.Cells[0].Value as string;
                var number = row.Cells[1].Value as string;
                if (!row.IsNewRow && !string.IsNullOrWhiteSpace(number))
                {
                    contacts.Contacts.Add(new IridiumContact { Name = name, Number = number.Trim() });
                }
            }
            XmlSerialisationSupport.SerialiseToFile(contacts, ContactsPath);
        }

        /// <summary>
        /// The stored contacts.
        /// </summary>
        [XmlRoot("IridiumContacts")]
        public class IridiumContacts
        {
            public List<IridiumContact> Contacts { get; set; } = new List<IridiumContact>();
        }

        public class IridiumContact
        {
            public string Name { get; set; }
            public string Number { get; set; }
        }
    }
}
