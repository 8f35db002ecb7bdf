/*
 * Saves a client's outgoing packets that still await acknowledgment to a binary file in the user's
 * personal folder, and loads them back into a sorted dictionary keyed by packet id. The network
 * client calls SerialisePackets each time its pending set changes, and calls DeserialisePackets
 * when a connection opens. The file holds an Int32 count, then for each packet an Int64 id, an
 * Int32 byte length and the packet bytes. Route packets are never written. An empty set deletes
 * the file, so the next load starts empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Garvelin.ThunderCloud.LiveComms;
using CommsPacket = Garvelin.ThunderCloud.LiveComms.CommsPacket;
using Garvelin.Common;

namespace Garvelin.ThunderCloud.Client
{
	public class PacketSerialiser
	{
		public const string _file = "PacketCache.dat";

		public static void SerialisePackets(IDictionary<long, CommsPacket.Packet> packetDic)
		{
			try
			{
				var items = new List<PacketItem>();

				// The network client already holds this same lock when it calls in, and Monitor
				// locks are re-entrant, so the snapshot matches its current pending set.
				lock(packetDic)
				{
					foreach (var pkt in packetDic)
					{
						if (!(pkt.Value is CommsPacket.RoutePacket)) {
							items.Add(new PacketItem(pkt.Key, pkt.Value));
						}
					}
				}

				var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), _file);

				// With nothing to keep, the old file is removed instead of being rewritten with a
				// zero count.
				if (items.Count > 0) 
				{
					using (Stream stream = File.Open(file, FileMode.Create))
					using (var writer = new BinaryWriter(stream))
					{
						// BinaryWriter writes little-endian, and the reader uses the same order:
						// count first, then id, length and bytes for each item.
						writer.Write(items.Count);
						foreach (var item in items)
						{
							var bytes = item.Packet.ToBytes();
							writer.Write(item.Id);
							writer.Write(bytes.Length);
							writer.Write(bytes);
						}
					}
				} 
				else 
				{
					File.Delete (file);
				}
			}
			catch (Exception ex)
			{
				Logging.Instance.LogError("PacketSerialiser.SerialisePackets() - error serialising packets", ex);
			}
		}

		/// <summary>
		/// Returns an empty dictionary when the file is absent. Any read or parse error is logged,
		/// not thrown, so the caller still receives a dictionary.
		/// </summary>
		public static SortedDictionary<long, CommsPacket.Packet> DeserialisePackets()
		{
			SortedDictionary<long, CommsPacket.Packet> comms = new SortedDictionary<long, CommsPacket.Packet> ();

			try
			{
				var items = new List<PacketItem>();

				var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), _file);

				if (File.Exists(file))
				{
					using (Stream stream = File.Open(file, FileMode.Open))
					using (var reader = new BinaryReader(stream))
					{
						var count = reader.ReadInt32();
						for (int i = 0; i < count; i++)
						{
							var id = reader.ReadInt64();
							var length = reader.ReadInt32();
							items.Add(new PacketItem(id, CommsPacket.Packet.PacketFromBytes(reader.ReadBytes(length))));
						}
					}

					// Items are all read before any is added. A repeated id makes Add throw, and
					// the catch then returns only the entries added before it.
					foreach (var item in items)
					{
						comms.Add(item.Id, item.Packet);
					}
				}
			}
			catch (Exception ex)
			{
				Logging.Instance.LogError("PacketSerialiser.DeserialisePackets() - error deserialising packets", ex);
			}

			return comms;
		}
	}

	[Serializable]
	public class PacketItem
	{
		public long Id;
		public CommsPacket.Packet Packet;

		public PacketItem(long id, CommsPacket.Packet pkt)
		{
			Id = id;
			Packet = pkt;
		}
	}
}
