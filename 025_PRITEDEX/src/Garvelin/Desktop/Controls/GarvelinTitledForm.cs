namespace Garvelin.Desktop.Controls
{
    /// <summary>
    /// A dialog with a title bar (its title, like every Garvelin form's, is a vocabulary key).
    /// </summary>
    public class GarvelinTitledForm : GarvelinBasicForm
    {
    }
}
