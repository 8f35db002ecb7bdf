using System;
using System.Drawing;
using CoreGraphics;
using Garvelin.Common;
using Garvelin.iOS.Common.Helpers;
using UIKit;
using Foundation;
using System.IO;

namespace Garvelin.Core
{
    /// <summary>
    /// Builds, caches and deletes PNG thumbnails under InternetCache/Thumbnails.
    /// </summary>
    public class ThumbnailManager
    {
        /// <summary>
        /// GetThumbnail holds this lock so two callers cannot build or write the same cache file at
        /// once.
        /// </summary>
        static object _lock = new object();

        /// <summary>
        /// Deletes the whole thumbnail folder; a failure is logged, never thrown.
        /// </summary>
        public static void PurgeThumbnails()
        {
            var thumbpath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.InternetCache), "Thumbnails");
            try
            {
                if (Directory.Exists(thumbpath))
                    Directory.Delete(thumbpath, true);
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("Thumbnailer.PurgeThumbnails()", ex);
            }
        }

        /// <summary>
        /// Removes the cached thumbnail for one document if present; errors are logged only.
        /// </summary>
        public static void DeleteThumbnail(string path)
        {
            try
            {
                var thumbpath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.InternetCache), "Thumbnails");
                if (Directory.Exists(thumbpath))
                {
                    var thumbfile = Path.Combine(thumbpath, GetThumbFileName(path));

                    if (File.Exists(thumbfile))
                        File.Delete(thumbfile);
                }
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("Thumbnailer.DeleteThumbnail()", ex);
            }
        }

        /// <summary>
        /// Returns a cached thumbnail if it is still current and the right size, otherwise builds
        /// and caches a new one. A folder gets the bundled folder icon.
        /// </summary>
        public static UIImage GetThumbnail(string path, CGSize size, float scale)
        {
            lock (_lock)
            {
                UIImage thumbnail = null;

                var thumbpath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.InternetCache), "Thumbnails");
                if (!Directory.Exists(thumbpath))
                    Directory.CreateDirectory(thumbpath);

                // Check for folder
                if ((File.GetAttributes(path) & FileAttributes.Directory) != FileAttributes.Directory)
                {
                    var thumbfile = Path.Combine(thumbpath, GetThumbFileName(path));

                    // If thumb image already exists in Cache folder, load it into thumbnail (this will be light et al)
                    if (File.Exists(thumbfile))
                    {
                        // The cache is used only when it was created after the source, so a
                        // replaced source forces a rebuild.
                        var thumbinfo = new System.IO.FileInfo(thumbfile);
                        var pathinfo = new System.IO.FileInfo(path);
                        // Check to see that the thumbnail is newer than the original file - if not, don't use it
                        if (thumbinfo.CreationTimeUtc > pathinfo.CreationTimeUtc)
                        {
                            NSData data = NSData.FromFile(thumbfile);
                            if (data != null)
                                thumbnail = UIImage.LoadFromData(data, scale);
                        }
                    }

                    // Count width AND height so portraits are calculated correctly too
                    var largest = (float)size.Width;
                    // The cached image's longer side is compared with the requested width, so
                    // portrait and landscape images are judged the same way.
                    if (thumbnail != null)
                        largest = Math.Max((float)thumbnail.Size.Width, (float)thumbnail.Size.Height);

                    // Also check to see if the request size is different - if so then regenerate or light box will be blurry
                    if (thumbnail == null || largest != size.Width)
                    {
                        // Reached when nothing usable was cached or the cached size differs from
                        // the request.
                        Console.WriteLine("Thumbnail {0} out of date - regenerating", DocumentManager.StripPath(path));
                        Console.WriteLine("largest = {0} width = {1} scale = {2}", largest, size.Width, scale);

                        switch (Path.GetExtension(path).ToLower())
                        {
                            // PDFs get no thumbnail here, so null is returned for them.
                            case ".pdf":
                                break;
                            case ".jpg":
                            case ".bmp":
                            case ".png":
                            case ".gif":
                            case ".jpeg":
                                thumbnail = GenerateImageThumbnail(path, thumbfile, size);
                                break;
                            case ".mp4":
                                thumbnail = GenerateVideoThumbnail(path, thumbfile, size);
                                break;
                            case ".htm":
                            case ".html":
                                thumbnail = GenerateHtmlThumbnail(path, thumbfile, size);
                                break;
                            // Any other extension shows the generic HTML icon.
                            default:
                                thumbnail = GenerateHtmlThumbnail(path, thumbfile, size);
                                break;
                        }
                    }
                }
                else
                    thumbnail = UIImage.FromBundle("Images/documentsfolder.png");

                return thumbnail;
            }
        }

        /// <summary>
        /// Resizes an image so that it fits within the requested size.
        /// </summary>
        /// <param name="source">Original image</param>
        /// <param name="size">Source with a maximum with or height</param>
        public static UIImage ResizeImage(UIImage source, CGSize size)
        {
            // The target starts square at the requested width; one side is then shrunk to keep the
            // aspect ratio.
            var newSize = new CGSize(size.Width, size.Width);

            if(source.Size.Width > source.Size.Height)
            {
                // For example a 400x200 source at width 100 gives 100x50.
                newSize.Height = source.Size.Height / (source.Size.Width / size.Width);
            }
            else
            {
                newSize.Width = source.Size.Width / (source.Size.Height / size.Height);
            }

            return ImageRenderer.CreateImage((_) => 
            {
                // Sources smaller than the target on both sides are drawn scaled to fill the
                // canvas, which already has the scaled size.
                if (source.Size.Width < size.Width && source.Size.Height < size.Width)
                {
                    source.Draw(new CGRect(0, 0, newSize.Width, newSize.Height));
                }
                else
                {
                    source.Draw(new CGRect(0, 0,newSize.Width, newSize.Height));
                }
            }, newSize);
        }

        /// <summary>
        /// Returns null for a missing or empty file, so the caller gets no thumbnail.
        /// </summary>
        private static UIImage GenerateImageThumbnail(string path, string thumbfile, CGSize size)
        {
			if (!File.Exists(path))
                return null;
            var info = new FileInfo(path);
            if (info.Length <= 0)
                return null;
            var image = UIImage.FromFile(path);
            if (image == null)
                return null;
            var thumbnail = ResizeImage(image, size);
            // Ignore error on saving
            SaveThumbnailFile(thumbnail, thumbfile);
            return thumbnail;
        }

        /// <summary>
        /// Videos get a fixed icon rather than a frame from the video.
        /// </summary>
        private static UIImage GenerateVideoThumbnail(string path, string thumbfile, CGSize size)
        {

            using(var imageFrame = UIImage.FromFile("Images/DocumentVideo.png"))
            {
                var thumbnail = GenerateThumbnailWithIcon(size, imageFrame);
                SaveThumbnailFile(thumbnail, thumbfile);
                return thumbnail;
            }
        }

        /// <summary>
        /// Fills the whole area with white and draws the icon at half size in the centre.
        /// </summary>
        private static UIImage GenerateThumbnailWithIcon(CGSize size, UIImage iconImage)
        {
            return ImageRenderer.CreateImage((context) => 
            {
                context.SetFillColor(1, 1, 1, 1);
                context.FillRect(new CGRect(0, 0, size.Width, size.Height));

                context.DrawImage(new CGRect(size.Width / 4, size.Height / 4,size.Width / 2, size.Height / 2), iconImage.CGImage);
            }, size);
        }

        private static UIImage GenerateHtmlThumbnail(string path, string thumbfile, CGSize size)
        {
            var thumbnail = ResizeImage(UIImage.FromFile("Images/DocumentHtml.png"), size);
            // Ignore error on saving
            SaveThumbnailFile(thumbnail, thumbfile);
            return thumbnail;
        }

        /// <summary>
        /// Any save error is returned rather than thrown; every caller here ignores it.
        /// </summary>
        private static NSError SaveThumbnailFile(UIImage thumbnail, string filename)
        {
            NSError err;
            using (var data = thumbnail.AsPNG())
            {
                data.Save(filename, true, out err);
            }
            return err;
        }

        // Add support for preview extensions that can be displayed natively by quicklook - see http://developer.apple.com/library/ios/#documentation/FileManagement/Conceptual/DocumentInteraction_TopicsForIOS/Articles/UnderstandingUTIs.html
        // .key (keynote) is a compatible zip so would be ok but ios unaware of it (or umbrella|barolo)
        // Valid extensions .pdf .key .pages .numbers
        // UGH: So, to handle docs with subfolder paths, need to strip out a subdirectory {doc root} as well, which
        // is ALSO used as the doc name so a path can be doc name/product sub type/product brochure.pdf
        // ARRRGH 2: Slashes are screwing with file URLs when passed to quicklook
        /// <param name="path">Document path (e.g. document root + category + file)</param>
        /// <returns>Sanitised (and shortened) file name around IPAD assumptions that we have to support</returns>
        private static string GetThumbFileName(string path)
        {
            // (e.g. Joinery Overview/10. Component Applications/Particleboard|PartFlooring2.jpg)
            path = path.Substring(DocumentManager.Instance.CustomDocumentsDirectoryPath.Length + 1);

            // Just filename w/o extension and suffixed with fixed cached image extension
            var filename = System.IO.Path.GetFileNameWithoutExtension(path) + ".png";

            // Just directory path
            path = System.IO.Path.GetDirectoryName(path);
            // With a directory part, the file keeps it so equal names in different categories do
            // not collide.
            if (!String.IsNullOrEmpty(path))
                // Concatenate file and dir to end up with just category dir and file name (e.g. 10. Component Applications/Particleboard|PartFlooring2.jpg.png)
                filename = System.IO.Path.Combine(path, filename);

            // Now we have to replace all / - they seem to break native quicklook, so must substitute for a choice character - $
            filename = filename.Replace("/", "$");

            return filename;
        }
    }
}
