namespace PRITEDEX.Freedom.Desktop.UI
{
  using System.Drawing;
  using System.Windows.Forms;

  using Garvelin.Desktop.Controls;

  /// <summary>
  /// A list view sub item that can be custom drawn to show a favorite pin or blank.
  /// </summary>
  public class BoolListViewSubItem : ListViewItem.ListViewSubItem
  {
    /// <summary>
    /// The value of this sub item - true if the airport is a favorite and false if it is not.
    /// </summary>
    private bool _value;

    /// <summary>
    /// Initializes a new instance of the <see cref="BoolListViewSubItem"/> class. 
    /// Create the bool sub item.
    /// </summary>
    /// <param name="val">if is a favorite otherwise false.</param>
    public BoolListViewSubItem(bool val)
    {
      // This flag alone decides whether DoDraw draws the pin and advances x; a false item takes no
      // width.
      _value = val;
    }

    /// <summary>
    /// Gets and sets the bool value of this sub item.
    /// </summary>
    public bool BoolValue
    {
      get
      {
        return _value;
      }
      
      set
      {
        // Only the stored flag changes here. DoDraw reads it at draw time, so the pin appears or
        // disappears the next time this sub item is drawn.
        _value = value;
      }
    }

    /// <summary>
    /// Method for rendering the favorite image into the list view sub item. This will take a 
    /// starting coordinate and offset it to the right by the width of the image and a small amount of
    /// padding.
    /// </summary>
    /// <param name="e">The rendering event arguments.</param>
    /// <param name="x">The left start coordinate of this sub item.</param>
    /// <returns>The ending x coordinate of this sub items rendering.</returns>
    public int DoDraw(DrawListViewSubItemEventArgs e, int x)
    {
      // Were we a favorite.
      if (BoolValue)
      {
        // Get the favorite image.
        Bitmap img = (Bitmap)ImageResources.Instance.GetPng("203favouriteup");

        // Where we need to insert it - middle of the bounding box minus half the image height.
        int y = e.Bounds.Y + e.Bounds.Height / 2 - img.Height / 2;

        // Draw the image.
        e.Graphics.DrawImage(img, x, y, img.Width, img.Height);

        // Adjust x by the width and a small amount of padding.
        x += img.Width + 2;
      }

      // Return the offset x coordinate.
      return x;
    }
  }
}
