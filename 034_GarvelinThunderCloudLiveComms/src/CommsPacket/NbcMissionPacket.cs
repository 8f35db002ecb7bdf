/*
 * Carries one NBC mission record: an identifier, status, agent, colour, contour type, a reference
 * position and a variable-length list of vertices. The record is 21 fixed bytes followed by
 * VertexCount vertices, each serialized by AwesVertex. The packet places the record directly after
 * the shared header. CopyToBuffer and FromBytes form the packet's round trip, FromRawBytes reads
 * the same layout at an offset the caller chooses, and ToXml renders a record with nested vertex
 * elements.
 */
using System.Linq;
using System.Xml;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    #region AwesNbcMissionPacket

    public class AwesNbcMissionData
    {
        public int Id { get; set; }
        public byte Status { get; set; }
        public byte Agent { get; set; }
        public int Colour { get; set; }
        public byte ContourType { get; set; }
        /// <summary>
        /// The wire count of vertices; serialization and sizing use this rather than
        /// VertexData.Length, while ToXml iterates VertexData.
        /// </summary>
        public ushort VertexCount { get; set; }
        public int Lat { get; set; }
        public int Lon { get; set; }
        /// <summary>
        /// Must hold at least VertexCount entries when the record is written.
        /// </summary>
        public AwesVertex[] VertexData { get; set; }

        public AwesNbcMissionData() { }

        /// <summary>
        /// vertexCount is stored as given and is not checked against vertexData.
        /// </summary>
        public AwesNbcMissionData(
            int id,
            byte status,
            byte agent,
            int colour,
            byte contour,
            ushort vertexCount,
            int lat, 
            int lon, 
            AwesVertex[] vertexData)
        {
            Id = id;
            Status = status;
            Agent = agent;
            Colour = colour;
            ContourType = contour;
            VertexCount = vertexCount;
            Lat = lat;
            Lon = lon;
            VertexData = vertexData;
        }

        /// <summary>
        /// offset is a by-value copy advanced internally, including across the vertices. The caller
        /// never sees the final position, which works because the record ends the packet.
        /// </summary>
        public void CopyToBuffer(byte[] buffer, int offset)
        {
            Packet.CopyToBuffer(buffer, ref offset, Id);
            Packet.CopyToBuffer(buffer, ref offset, Status);
            Packet.CopyToBuffer(buffer, ref offset, Agent);
            Packet.CopyToBuffer(buffer, ref offset, Colour);
            Packet.CopyToBuffer(buffer, ref offset, ContourType);
            Packet.CopyToBuffer(buffer, ref offset, VertexCount);
            Packet.CopyToBuffer(buffer, ref offset, Lat);
            Packet.CopyToBuffer(buffer, ref offset, Lon);
            // Each vertex writer advances offset through ref, so the vertices are packed back to
            // back after Lon.
            for (int i = 0; i < VertexCount; i++)
            {
                VertexData[i].CopyToBuffer(buffer, ref offset);
            }
        }

        /// <summary>
        /// Reads the 21 fixed bytes, then VertexCount vertices, leaving offset just past the last
        /// vertex.
        /// </summary>
        public static AwesNbcMissionData FromBytes(byte[] buffer, ref int offset)
        {
            int id = Packet.ToInt(buffer, ref offset);

            var status = buffer[offset++];
            var agent = buffer[offset++];

            var colour = Packet.ToInt(buffer, ref offset);
            var contour = buffer[offset++];

            var vertexCount = Packet.ToUshort(buffer, ref offset);
            var lat = Packet.ToInt(buffer, ref offset);
            var lon = Packet.ToInt(buffer, ref offset);

            // A zero count gives an empty array, and the record ends after Lon.
            var vertexData = new AwesVertex[vertexCount];
            for (int x = 0; x < vertexCount; x++)
            {
                vertexData[x] = AwesVertex.FromBytes(buffer, ref offset);
            }

            AwesNbcMissionData result = new AwesNbcMissionData(
                id, 
                status, 
                agent, 
                colour, 
                contour, 
                vertexCount,
                lat, 
                lon, 
                vertexData);

            return result;
        }

        /// <summary>
        /// Returns the NbcMission data from a StateOfThings Cot Raw Data packet
        /// </summary>
        public static AwesNbcMissionData FromRawBytes(byte[] buffer,int offset)
        {
            // Unlike FromBytes, this checks no type byte and takes offset by value, so the caller
            // must work out where the record ends from GetSize.
            var id = AwesPacket.ToInt(buffer, offset);
            offset += 4;

            var status = buffer[offset];
            offset += 1;
            var agent = buffer[offset];
            offset += 1;

            var colour = AwesPacket.ToInt(buffer, offset);
            offset += 4;
            var contourType = buffer[offset];
            offset += 1;

            var vertexCount = AwesPacket.ToUshort(buffer, offset);
            offset += 2;
            var lat = AwesPacket.ToInt(buffer, offset);
            offset += 4;
            var lon = AwesPacket.ToInt(buffer, offset);
            offset += 4;

            var verts = new AwesVertex[vertexCount];
            for (ushort i = 0; i < vertexCount; i++)
            {
                // The raw vertex reader takes offset by value, so the loop advances it by the
                // fixed vertex size.
                verts[i] = AwesVertex.FromRawBytes(buffer, offset);
                offset += AwesVertex.GetSize();
            }

            var result = new AwesNbcMissionData(
                id,
                status, 
                agent, 
                colour, 
                contourType, 
                vertexCount,
                lat,
                lon,
                verts);

            return result;
        }

        public int GetSize()
        {
            // Example: with 4 vertices the size is 21 fixed bytes plus 4 * AwesVertex.GetSize().
            return this.VertexCount * AwesVertex.GetSize() +
                4 +//id
                1 + //status
                1 + //agent
                4 + //colour
                1 + //contourtype
                2 + //vertexcount
                4 + //lat
                4;//lon
        }

        public void ToXml(XmlDocument dom, XmlElement parentNode)
        {
            var element = XmlUtil.CreateChild(dom, parentNode, "nbcmission");
            element.SetAttribute("cloudid", this.Id.ToString());
            element.SetAttribute("status", this.Status.ToString());
            element.SetAttribute("agent", this.Agent.ToString());
            element.SetAttribute("colour", this.Colour.ToString());
            element.SetAttribute("contourtype", this.ContourType.ToString());
            element.SetAttribute("vertexcount", this.VertexCount.ToString());
            // Lat and Lon are integers scaled by 10,000,000; for example, 515000000 becomes 51.5.
            element.SetAttribute("lat", ((float)this.Lat / 10000000f).ToString());
            element.SetAttribute("lon", ((float)this.Lon / 10000000f).ToString());

            var verts = XmlUtil.CreateChild(dom, element, "verticies");
            // Writes one vertex element per array entry, in array order.
            foreach (var v in this.VertexData)
            {
                var vert = XmlUtil.CreateChild(dom, verts, "vertex");
                vert.SetAttribute("lat", ((float)v.Lat / 10000000f).ToString());
                vert.SetAttribute("lon", ((float)v.Lon / 10000000f).ToString());
            }
        }
    }

    public class AwesNbcMissionPacket : Packet
    {
        public AwesNbcMissionData NbcData { get; private set; }

        public AwesNbcMissionPacket(long packetId, AwesNbcMissionData nbcData)
        {
            PacketId = packetId;
            PacketType = PacketType.NbcMission;
            NbcData = nbcData;
        }

        /// <summary>
        /// Header plus the record's size, which grows with VertexCount.
        /// </summary>
        public override int GetSize()
        {
            return
                GetBaseSize() +
                NbcData.GetSize();
        }

        public override byte[] ToBytes()
        {
            var buffer = new byte[GetSize()];
            var offset = 0;
            offset = BaseToBytes(buffer, offset);

            // The record is the rest of the body, so no offset is kept after it.
            NbcData.CopyToBuffer(buffer, offset);

            return buffer;
        }

        public static AwesNbcMissionPacket FromBytes(byte[] buffer)
        {
            // The record starts right after the header, and the packet id comes from the header.
            int offset = GetBaseSize();

            long packetId = GetPacketId(buffer);
            var nbcData = AwesNbcMissionData.FromBytes(buffer, ref offset);

            return new AwesNbcMissionPacket(packetId, nbcData);
        }
    }
    #endregion
}
