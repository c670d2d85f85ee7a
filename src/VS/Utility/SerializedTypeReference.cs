/*
 * Stores a type by its full name so it survives serialization, and rebuilds the Type object on
 * demand through Type.GetType. Equality and hashing both go through the resolved Type, so two
 * references naming the same type compare equal.
 */
using System;

namespace VS.Utility
{
	[Serializable]
	public class SerializedTypeReference : IEquatable<SerializedTypeReference>
	{
		public string typeName;

		/// <summary>
		/// This field is not serialized. After loading only typeName is set, and the Type getter
		/// resolves it on first use, trying again on each read while the result is null.
		/// </summary>
		[NonSerialized]
		private Type type;

		public Type Type
		{
			get
			{
				if (type == null)
				{
					Resolve();
				}
				return type;
			}
		}

		public SerializedTypeReference()
		{
		}

		public override bool Equals(object obj)
		{
			SerializedTypeReference serializedTypeReference = obj as SerializedTypeReference;
			if (serializedTypeReference == null)
			{
				return false;
			}
			return Equals(serializedTypeReference);
		}

		public override int GetHashCode()
		{
			Type resolvedType = Type;
			// Names that do not resolve hash to 0, and since each resolves to null they compare
			// equal to one another.
			return resolvedType == null ? 0 : resolvedType.GetHashCode();
		}

		public bool Equals(SerializedTypeReference other)
		{
			if (other == null)
			{
				return false;
			}
			if (ReferenceEquals(this, other))
			{
				return true;
			}
			return Type == other.Type;
		}

		public static SerializedTypeReference FromType(Type type)
		{
			// A null type throws here when FullName is read.
			return new SerializedTypeReference()
			{
				type = type,
				typeName = type.FullName
			};
		}

		public void Resolve()
		{
			type = Type.GetType(typeName);
		}
	}
}
