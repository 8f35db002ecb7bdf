namespace Garvelin.Desktop.Controls.Html
{
    /// <summary>
    /// A container whose block in a printout may have its own width and height (such as "100%");
    /// null keeps the control's size in pixels.
    /// </summary>
    public interface IHtmlSized
    {
        string HtmlWidth { get; }
        string HtmlHeight { get; }
    }
}
