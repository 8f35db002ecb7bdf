/*
 * Carries one NBC mission area as a fixed 21-byte header followed by VertexCount AdsaVertex
 * entries, so its size varies with the count. CopyTo and FromBytes use the Packet helpers with a
 * ref offset, and FromTorvavanData reads the same order from a TorvavanPacket buffer at an offset
 * the caller gives. GetSize has to match both layouts, because NbcMissionPacket allocates its
 * buffer from it. ToXml writes the header fields and one child element per vertex, with
 * coordinates divided by 10^7.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    public class NbcMissionData
    {
        public int Id { get; set; }
        public byte Status { get; set; }
        public byte Agent { get; set; }
        public int Colour { get; set; }
        public byte ContourType { get; set; }
        /// <summary>
        /// Stored apart from VertexData. CopyTo and GetSize use this count while ToXml walks the
        /// array, so the two must agree. Both parsers build an array of exactly this length.
        /// </summary>
        public UInt16 VertexCount { get; set; }
        public int Lat { get; set; }
        public int Lon { get; set; }
        public AdsaVertex[] VertexData { get; set; }

        public NbcMissionData() { }

        public NbcMissionData(int id, byte status, byte agent, int colour, byte contour, UInt16 vertexCount, int lat, int lon, AdsaVertex[] vertexData)
        {
            this.Id = id;
            this.Status = status;
            this.Agent = agent;
            this.Colour = colour;
            this.ContourType = contour;
            this.VertexCount = vertexCount;
            this.Lat = lat;
            this.Lon = lon;
            this.VertexData = vertexData;
        }

        public void CopyTo(byte[] buffer, int offset)
        {
            Packet.CopyToBuffer(buffer, ref offset, Id); // 4
            Packet.CopyToBuffer(buffer, ref offset, Status); // 5 
            Packet.CopyToBuffer(buffer, ref offset, Agent); // 6
            Packet.CopyToBuffer(buffer, ref offset, Colour); // 10
            Packet.CopyToBuffer(buffer, ref offset, ContourType); // 11
            Packet.CopyToBuffer(buffer, ref offset, VertexCount); // 13
            Packet.CopyToBuffer(buffer, ref offset, Lat); // 17
            Packet.CopyToBuffer(buffer, ref offset, Lon); // 21

            // Writes VertexCount vertices straight after lon, at record offset 21. VertexData must
            // hold at least that many entries, or the indexing throws IndexOutOfRangeException.
            for (int i = 0; i < VertexCount; i++)
            {
                VertexData[i].CopyTo(buffer, ref offset);
            }
        }

        /// <summary>
        /// Advances the caller's offset by 21 plus the vertex bytes; with 3 vertices it moves 21 +
        /// 3 × AdsaVertex.GetSize(). A count of zero yields an empty array, not null.
        /// </summary>
        public static NbcMissionData FromBytes(byte[] buffer, ref int offset)
        {
            int id = Packet.ToInt(buffer, ref offset);
            byte status = buffer[offset++];
            byte agent = buffer[offset++];
            int colour = Packet.ToInt(buffer, ref offset);
            byte contour = buffer[offset++];
            UInt16 vertexCount = Packet.ToUshort(buffer, ref offset);
            int lat = Packet.ToInt(buffer, ref offset);
            int lon = Packet.ToInt(buffer, ref offset);
            AdsaVertex[] vertexData = new AdsaVertex[vertexCount];

            for (int i = 0; i < vertexCount; i++)
            {
                vertexData[i] = AdsaVertex.FromBytes(buffer, ref offset);
            }

            return new NbcMissionData(id, status, agent, colour, contour, vertexCount, lat, lon, vertexData);
        }

        /// <summary>
        /// The offset is taken by value, so the caller's copy does not move. The local copy is
        /// advanced by each field's width, and by AdsaVertex.GetSize() per vertex, because the
        /// vertex reader also receives the offset by value.
        /// </summary>
        public static NbcMissionData FromTorvavanData(byte[] buffer, int offset)
        {
            int id = TorvavanPacket.ToInt(buffer, offset);
            offset += sizeof(Int32);
            byte status = buffer[offset];
            offset++;
            byte agent = buffer[offset];
            offset++;
            int colour = TorvavanPacket.ToInt(buffer, offset);
            offset += sizeof(Int32);
            byte contour = buffer[offset];
            offset++;
            var vertexCount = TorvavanPacket.ToUshort(buffer, offset);
            offset += 2;
            int lat = TorvavanPacket.ToInt(buffer, offset);
            offset += sizeof(Int32);
            int lon = TorvavanPacket.ToInt(buffer, offset);
            offset += sizeof(Int32);

            AdsaVertex[] vertexData = new AdsaVertex[vertexCount];

            for (int i = 0; i < vertexCount; i++)
            {
                vertexData[i] = AdsaVertex.FromTorvavanData(buffer, offset);
                offset += AdsaVertex.GetSize();
            }

            return new NbcMissionData(id, status, agent, colour, contour, vertexCount, lat, lon, vertexData);
        }

        /// <summary>
        /// The variable part comes first. With VertexCount 4 the result is 4 × AdsaVertex.GetSize()
        /// + 21. It reads the count field, not VertexData.Length.
        /// </summary>
        public int GetSize()
        {
            return VertexCount * AdsaVertex.GetSize()
                   + sizeof(Int32)      // id
                   + sizeof(byte)       // Status
                   + sizeof(byte)       // Agent
                   + sizeof(Int32)      // Colour
                   + sizeof(byte)       // Contour
                   + sizeof(UInt16)     // VertexCount
                   + sizeof(Int32)      // lat
                   + sizeof(Int32);     // lon
        }

        public void ToXml(XmlDocument dom, XmlElement parentNode)
        {
            var domNode = XmlUtil.CreateChild(dom, parentNode, "nbcmission");
            domNode.SetAttribute("cloudid", this.Id.ToString());
            domNode.SetAttribute("status", this.Status.ToString());
            domNode.SetAttribute("agent", this.Agent.ToString());
            domNode.SetAttribute("colour", this.Colour.ToString());
            domNode.SetAttribute("contourtype", this.ContourType.ToString());
            domNode.SetAttribute("vertexcount", this.VertexCount.ToString());
            // Divides out the 10^7 scale, so -33000000 becomes -3.3. The text uses the current
            // culture's decimal separator and about seven significant digits.
            domNode.SetAttribute("lat", ((float)this.Lat / 10000000.0f).ToString());
            domNode.SetAttribute("lon", ((float)this.Lon / 10000000.0f).ToString());

            var verticies = XmlUtil.CreateChild(dom, domNode, "verticies");

            // Walks the stored array, so after either parser exactly VertexCount vertex elements
            // appear. With a count of zero the verticies element is still created but stays empty.
            foreach (var vertex in this.VertexData)
            {
                var domVertex = XmlUtil.CreateChild(dom, verticies, "vertex");
                domVertex.SetAttribute("lat", ((float)vertex.Lat / 10000000.0f).ToString());
                domVertex.SetAttribute("lon", ((float)vertex.Lon / 10000000.0f).ToString());
            }
        }
    }
}
