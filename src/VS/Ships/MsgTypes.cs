/*
 * Network messages for buying ship items and reparenting components, with message type numbers 48
 * to 50. PurchuaseItemMessage carries component IDs with amounts, a cost, a target object and an
 * auto-equip flag, and Serialize and Deserialize handle these fields in the same order. Arrays are
 * written as a ushort count followed by their items. ReparentMessage carries two packed instance
 * IDs, and ReparentAndRebuildUIMessage sends the same data under its own type.
 */
using UnityEngine;
using UnityEngine.Networking;
using VS.Networking;


namespace VS.Ships
{
	public class NetworkMessages
	{
		public static short PurchuaseItemMessage = 48;
		public static short ReparentMessage = 49;
		public static short ReparentAndRebuildUIMessage = 50;
		
	}
	
	
	public class PurchuaseItemMessage : VSNetworkMessage
	{
		public string[] componentIDs;
		public uint[] amount;
		public int cost;
		public GameObject target;
		public bool autoEquip;

	    /// <summary>
	    /// componentIDs and amount stay null until assigned, and Serialize then writes them as
	    /// empty arrays.
	    /// </summary>
	    public PurchuaseItemMessage(ShipBehaviour forShip = null, bool autoEquip = false)
	    {
            this.autoEquip = autoEquip;
	    }

        public PurchuaseItemMessage()
        {
        }

		public override void Serialize(NetworkWriter writer)
		{
			WriteStringArray(writer, this.componentIDs);
			WriteUIntArray(writer, this.amount);
			// cost travels as a packed uint and is cast back to int on read.
			writer.WritePackedUInt32 ((uint)cost);
			writer.Write (target);	
		    writer.Write(this.autoEquip);
		}

		public override void Deserialize(NetworkReader reader)
		{
			componentIDs = ReadStringArray(reader);
			amount = ReadUIntArray(reader);
			cost = (int)reader.ReadPackedUInt32 ();
			target = reader.ReadGameObject();
			autoEquip = reader.ReadBoolean();
		}

		/// <summary>
		/// A null array is written as count 0, so it reads back as an empty array rather than null.
		/// Counts range from 0 to 65535.
		/// </summary>
		private static void WriteStringArray(NetworkWriter writer, string[] values)
		{
			if (values == null)
			{
				writer.Write((ushort)0);
				return;
			}
			writer.Write((ushort)values.Length);
			for (int i = 0; i < values.Length; i++)
			{
				writer.Write(values[i]);
			}
		}

		private static void WriteUIntArray(NetworkWriter writer, uint[] values)
		{
			if (values == null)
			{
				writer.Write((ushort)0);
				return;
			}
			writer.Write((ushort)values.Length);
			for (int i = 0; i < values.Length; i++)
			{
				writer.WritePackedUInt32(values[i]);
			}
		}

		private static string[] ReadStringArray(NetworkReader reader)
		{
			int count = reader.ReadUInt16();
			string[] values = new string[count];
			for (int i = 0; i < count; i++)
			{
				values[i] = reader.ReadString();
			}
			return values;
		}

		private static uint[] ReadUIntArray(NetworkReader reader)
		{
			int count = reader.ReadUInt16();
			uint[] values = new uint[count];
			for (int i = 0; i < count; i++)
			{
				values[i] = reader.ReadPackedUInt32();
			}
			return values;
		}
	}

	public class ReparentMessage : VSNetworkMessage
	{
		public uint componentInstanceID;
		public uint newParentInstanceID;
		public ReparentMessage()
		{
		}
		public override void Serialize(NetworkWriter writer)
		{
			writer.WritePackedUInt32(componentInstanceID);
			writer.WritePackedUInt32(newParentInstanceID);
		}
		public override void Deserialize(NetworkReader reader)
		{
			componentInstanceID = reader.ReadPackedUInt32();
			newParentInstanceID = reader.ReadPackedUInt32();
		}
	}
	public class ReparentAndRebuildUIMessage : ReparentMessage
	{
		public ReparentAndRebuildUIMessage()
		{
		}
	}
	
}
