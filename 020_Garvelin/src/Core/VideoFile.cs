/*
 * Plain data holders: a video source's MIME type and URL, and a bitmap with rotation, position and
 * size for placing it.
 */
using PRITEDEX.Freedom.Domain;

namespace Garvelin.Core
{
    public class VideoFile
    {
        public string MIME;
        public string URL;
    }

    public class GeorefVideoImage
    {
        public System.Drawing.Bitmap Image;
        public float ImageRotation;
        public float ImageLon;
        public float ImageLat;
        public float ImageWidth;
        public float ImageHeight;
    }
}
