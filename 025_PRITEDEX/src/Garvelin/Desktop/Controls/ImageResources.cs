using System.Collections.Generic;
using System.Drawing;
using System.IO;
using PRITEDEX.Freedom.Service;

namespace Garvelin.Desktop.Controls
{
    /// <summary>
    /// The program's images by name, read once from the image folder and kept.
    /// </summary>
    public class ImageResources
    {
        public static readonly ImageResources Instance = new ImageResources();

        private readonly Dictionary<string, Image> _images = new Dictionary<string, Image>();

        private ImageResources()
        {
        }

        /// <summary>
        /// The image &lt;name&gt;.png of the image folder.
        /// </summary>
        public Image GetPng(string name)
        {
            lock (_images)
            {
                Image image;
                if (!_images.TryGetValue(name, out image))
                {
                    // Copied into a new bitmap so the file is not held open.
                    using (var stream = new MemoryStream(File.ReadAllBytes(VocabularyService.Instance.GetImagePath(name, "png"))))
                    using (var loaded = Image.FromStream(stream))
                    {
                        image = new Bitmap(loaded);
                    }

                    _images[name] = image;
                }

                return image;
            }
        }
    }
}
