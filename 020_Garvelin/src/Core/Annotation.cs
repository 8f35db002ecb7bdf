/*
 * Holds one drawn stroke: an id, a colour packed as RGBA in a uint, a zoom scale, its points and a
 * bounding box. AddPoint grows the box as points arrive, while the eight-argument constructor
 * takes a box that is already known.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Garvelin.Core
{
    public class Annotation
    {
        readonly long _packetId;
        readonly uint _colourRgba;
        readonly List<PointF> _points;
        readonly float _zoomScale;
        
        float _top, _bottom, _left, _right;

        /// <summary>
        /// Red takes the high byte and alpha the low one, so r=0xFF, g=0x80, b=0x00, a=0x40 packs
        /// to 0xFF800040. The box starts at zero until AddPoint sets it.
        /// </summary>
        public Annotation(long packetId, AnnotationBrush brush, float zoomScale, byte r, byte g, byte b, byte a) 
            : this(packetId, brush, zoomScale, ((uint)r << 24) | ((uint)g << 16) | ((uint)b << 8) | a, 0.0f, 0.0f, 0.0f, 0.0f)
        {
        }

        public Annotation(long packetId, AnnotationBrush brush, float zoomScale, uint colourRgba, float top, float bottom, float left, float right)
        {
            _packetId = packetId;
            _colourRgba = colourRgba;
            _zoomScale = zoomScale;
            _points = new List<PointF>(16);
            _top = top;
            _bottom = bottom;
            _left = left;
            _right = right;
        }

        public long PacketId
        {
            get
            {
                return _packetId;
            }
        }

        public int ThunderCloudUserId
        { 
            get;
            set;
        }
        /// <summary>
        /// The byte cast drops the higher bits, so each getter returns just one channel byte.
        /// </summary>
        public byte Red
        {
            get
            {
                return (byte)(_colourRgba >> 24);
            }
        }
        
        public byte Green
        {
            get
            {
                return (byte)(_colourRgba >> 16);
            }
        }
        
        public byte Blue
        {
            get
            {
                return (byte)(_colourRgba >> 8);
            }
        }
        
        /// <summary>
        /// The F getters scale a channel byte to 0 through 1, so 255 gives 1.0 and 128 gives about
        /// 0.502.
        /// </summary>
        public float RedF
        {
            get
            {
                return Red / 255f;
            }
        }
        
        public float GreenF
        {
            get
            {
                return Green / 255f;
            }
        }
        
        public float BlueF
        {
            get
            {
                return Blue / 255f;
            }
        }
        
        public byte Alpha
        {
            get
            {
                return (byte)_colourRgba;
            }
        }

        public float AlphaF
        {
            get
            {
                return Alpha / 255f;
            }
        }
        
        public uint Rgba
        {
            get
            {
                return _colourRgba;
            }
        }

        public float ZoomScale
        {
            get
            {
                return _zoomScale;
            }
        }

        public float Top
        {
            get
            {
                return _top;
            }
        }

        public float Bottom
        {
            get
            {
                return _bottom;
            }
        }

        public float Left
        {
            get
            {
                return _left;
            }
        }

        public float Right
        {
            get
            {
                return _right;
            }
        }

        /// <summary>
        /// The first point replaces whatever box the constructor set; later points only widen it.
        /// Top is the smallest Y and Bottom the largest.
        /// </summary>
        public void AddPoint(PointF point)
        {
            _points.Add(point);
            
            if(_points.Count == 1)
            {
                _bottom = _top = point.Y;
                _left = _right = point.X;
            }
            else
            {
                if(point.X < _left)
                {
                    _left = point.X;
                }
                if(point.X > _right)
                {
                    _right = point.X;
                }
                if(point.Y < _top)
                {
                    _top = point.Y;
                }
                if(point.Y > _bottom)
                {
                    _bottom = point.Y;
                }
            }
        }

        /// <summary>
        /// The live list is returned, so points added through it do not change the bounding box;
        /// only AddPoint does that.
        /// </summary>
        public List<PointF> Points
        {
            get
            {
                return _points;
            }
        }
    }
}
