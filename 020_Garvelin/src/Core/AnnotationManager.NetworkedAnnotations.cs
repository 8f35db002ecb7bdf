/*
 * Keeps the list of annotations for one document in step with a network annotation client. The
 * document path is reduced to a key starting at "UserDocuments", and the MD5 hash of that key
 * filters incoming packets. Client events add, remove, clear or reload entries, and local calls
 * change the list and send the change to the server. Most access to the list locks on the list
 * itself.
 */
using System;
using System.Collections.Generic;

using Garvelin.Common;
using Garvelin.Components.Common.Extensions;
using Garvelin.ThunderCloud.Client;
using Garvelin.ThunderCloud.LiveComms.CommsPacket;

namespace Garvelin.Core
{
	public class AnnotationManager : IDisposable
	{
	    public event EventHandler AnnotationsUpdated;

	    private readonly List<Annotation> _annotations;
		private readonly AnnotationClient _annotationClient;
		private readonly long _startupTicks;
                private string _filenameHash;
       
		
	    public AnnotationManager(string documentPath)
		{
			var now = DateTime.Now;
			_startupTicks = now.Ticks;

		    string fileName = documentPath;
		    // For "C:\data\UserDocuments\Plans\a.pdf" the key becomes "UserDocuments/Plans/a.pdf".
		    // If the marker is absent, the whole path is kept, with its backslashes converted.
		    int index = documentPath.IndexOf("UserDocuments", StringComparison.InvariantCultureIgnoreCase);
		    if (index > 0)
		    {
		     fileName = documentPath.Substring(index);
		    }
		    fileName = fileName.Replace('\\', '/');
		    bool isShared = documentPath.StartsWith(DocumentManager.Instance.SharedDataDirectory);

            _annotations = new List<Annotation>(16);
            _annotationClient = new AnnotationClient(
				SettingsManager.LiveServicesServerIp, 
			    SettingsManager.AnnotationsPort,
			    SettingsManager.UseSsl,
				SettingsManager.ThunderCloudUserId, 
				fileName,
				isShared);

            _filenameHash = AnnotationClient.CalculateMD5Hash(fileName);

		    _annotationClient.AnnotationReceived += HandleLineReceived;
            _annotationClient.DeleteReceived += HandleDeleteReceived;
            // A server-side clear empties the list without raising AnnotationsUpdated.
            _annotationClient.DeleteAll += (sender, e) =>
                {
                    lock (_annotations)
                    {
                        _annotations.Clear();
                    }
                };

            _annotationClient.ReloadAnnotations += (sender, e) =>
                {
                    lock (_annotations)
                    {
                        _annotations.Clear();
                    }

                    // The list is emptied first so the annotations played back are not added on
                    // top of the old copies.
                    _annotationClient.PlaybackAnnotations(500);
                };
        }

        public void Dispose()
	    {
	        _annotationClient.Dispose();
	    }

		public Int32 ThunderCloudUserId { get; set; }

		void HandleLineReceived(object sender, EventArgs<AnnotationPacket> e)
		{
            // Only packets whose hash matches this document are kept, but AnnotationsUpdated is
            // raised for every packet received.
            if (e.Value.FilenameHash == _filenameHash)
		    {
                var annotation = AnnotationFromLinePacket(e.Value);
                lock (_annotations)
                {
                    _annotations.Add(annotation);
                }
            }

            AnnotationsUpdated?.Invoke(this, EventArgs.Empty);
		}

	    void HandleDeleteReceived(object sender, EventArgs<DeletePacket> e)
	    {
            lock (_annotations)
            {

                for (var i = 0; i < _annotations.Count; i++)
                {
                    if (_annotations[i].PacketId == e.Value.PacketToDeleteId)
                    {
                        _annotations.RemoveAt(i);
                        break;
                    }
                }
            }

            AnnotationsUpdated?.Invoke(this, EventArgs.Empty);
	    }

		private static Annotation AnnotationFromLinePacket(AnnotationPacket annotationPacket)
		{
			var annotation = new Annotation(annotationPacket.PacketId, AnnotationBrush.Standard, annotationPacket.ZoomScale, annotationPacket.ColourRgba, 
                annotationPacket.TopY, annotationPacket.BottomY, annotationPacket.LeftX, annotationPacket.RightX);
			annotation.ThunderCloudUserId = annotationPacket.UserId;
            
			// The bounds come from the packet, and the points are added through Points rather than
			// AddPoint so those bounds are not recomputed.
			for (var i = 0; i < annotationPacket.PointCount; ++i)
			{
                annotation.Points.Add(new System.Drawing.PointF(annotationPacket.Points[i].X, annotationPacket.Points[i].Y));
			}

			return annotation;
		}

	    public void AddAnnotation(Annotation currentAnnotation)
	    {
            lock (_annotations)
            {
                _annotations.Add(currentAnnotation);
            }
        }

        public void SendAnnotation(Annotation currentAnnotation)
	    {
	        // The points are flattened into x,y pairs, so three points become six floats. The
	        // annotation is not added to the local list here; AddAnnotation does that separately.
	        var pointsArray = new float[currentAnnotation.Points.Count * 2];

	        for (int i = 0; i < currentAnnotation.Points.Count; i++)
	        {
	            pointsArray[i * 2] = currentAnnotation.Points[i].X;
	            pointsArray[i * 2 + 1] = currentAnnotation.Points[i].Y;
	        }

	        _annotationClient.SendAnnotation(currentAnnotation.PacketId, (byte)AnnotationBrush.Standard, currentAnnotation.Rgba, currentAnnotation.ZoomScale, pointsArray,
                currentAnnotation.Top, currentAnnotation.Bottom, currentAnnotation.Left, currentAnnotation.Right);
	    }

        public List<Annotation> GetSnapshot()
	    {
            // A copy of the references is taken under the lock so callers can iterate it while
            // packets change the list; the Annotation objects themselves are shared.
            var snapshot = new List<Annotation>();

	        lock (_annotations)
	        {
	            for (int i = 0; i < _annotations.Count; i++)
	            {
	                var annotation = _annotations[i];
	                snapshot.Add(annotation);
	            }
	        }

	        return snapshot;
	    }

        public void DeleteAllAnnotations()
	    {
	        _annotationClient.DeleteAllAnnotations();

            lock (_annotations)
            {
                _annotations.Clear();
            }
        }

        public void DeletePostLoginAnnotations()
        {
            for (var i = 0; i < _annotations.Count; i++)
            {
                // The packet id is compared with the ticks recorded at construction, so ids above
                // that value are deleted on the server and locally; i-- keeps the loop on the
                // element that moved into the removed slot.
                if (_annotations[i].PacketId > _startupTicks)
                {
                    _annotationClient.DeleteAnnotation(_annotations[i].PacketId);
                    _annotations.RemoveAt(i--);
                }
            }
        }

        public void DeleteAnnotation(long packetId)
        {
            lock (_annotations)
            {

                for (var i = 0; i < _annotations.Count; i++)
                {
                    if (_annotations[i].PacketId == packetId)
                    {
                        _annotations.RemoveAt(i);
                        break;
                    }
                }
            }

            _annotationClient.DeleteAnnotation(packetId);
        }

        public void UndoLastAnnotationAdded()
        {
            long packetId=0;
            lock (_annotations)
            {
                if (_annotations.Count > 0)
                {
                    // The newest annotation carrying this manager's ThunderCloudUserId is removed,
                    // and the server delete is sent after the lock is released. A packet id of 0
                    // means none was found, so an annotation whose id is 0 is removed only
                    // locally.
                    for (int i = _annotations.Count-1; i >= 0; i--)
                    {
                        if (_annotations[i].ThunderCloudUserId == this.ThunderCloudUserId)
                        {
                            packetId = _annotations[i].PacketId;
                            _annotations.RemoveAt(i);
                            break;
                        }                    
                    }
                }
            }

            if (packetId != 0)
            {
                _annotationClient.DeleteAnnotation(packetId);
            }

        }


        
        public DateTime LastUpdateReceived
	    {
	        get { return _annotationClient.LastUpdateReceived; }
	    }

	    public void Reconnect()
	    {
	        _annotationClient.Reconnect();
	    }
	}
}
