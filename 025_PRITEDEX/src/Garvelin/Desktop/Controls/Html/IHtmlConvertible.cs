namespace Garvelin.Desktop.Controls.Html
{
    /// <summary>
    /// A control that writes itself as HTML for a printout.
    /// </summary>
    public interface IHtmlConvertible
    {
        string ToHtml(HtmlConvertor convertor);
    }
}
