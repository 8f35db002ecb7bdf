/*
 * Contract for a combo box helper that sets up its UI, exposes its display text, and holds a
 * settable delegate for closing the combo.
 */
namespace PRITEDEX.Freedom.Desktop.UI.UserControls
{
    public delegate void CloseComboHandler();
    public interface IComboBoxExtender
    {
        void SetUserInterface();

        string DisplayText { get; }

        CloseComboHandler CloseComboDelegate { get; set; }
    }
}
