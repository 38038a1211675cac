/*
 * Turns objects into MessagePack bytes and back by reflection, using the MessagePackWriter and
 * MessagePackReader of the MessagePack library. The static entry points use DefaultContext. Get
 * keeps one serializer per type in the context's Serializers cache, so each type's members are
 * gathered only once per context. Write and Read walk a value recursively in this order: nil,
 * enums, primitive type codes, byte arrays, dictionaries, collections, and last the classes
 * described by members. Writing follows the context's SerializationMethod, while reading accepts
 * either the map or the array form by checking the next token.
 */
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using MessagePack;

namespace Cymetec.Platform.MessagePack
{
	/// <summary>
	/// Writes and reads objects as MessagePack. A class is described by its properties that carry
	/// MessagePackMember: with SerializationMethod.Array it is an array indexed by the member ids
	/// (ids without a member are nil), with Map a map from property name to value. Lists and
	/// arrays become arrays, dictionaries maps, enums their numeric value. Values read into an
	/// object-typed slot come back as long, double, string, bool, byte[], List&lt;object&gt; or
	/// Dictionary&lt;object, object&gt; (Dictionary&lt;string, object&gt; when every key is a string).
	/// </summary>
	public class MsgPackSerializer
	{
		/// <summary>
		/// Shared by both static entry points and by the one-argument constructor, so its
		/// serializer cache is shared across threads. Get locks on it for that reason.
		/// </summary>
		private static readonly SerializationContext DefaultContext = new SerializationContext();

		private readonly Type _type;
		private readonly SerializationContext _context;
		/// <summary>
		/// Sorted by id. The array writer's length loop relies on the last key being the largest
		/// id, and the map writer emits members in id order.
		/// </summary>
		private readonly SortedDictionary<int, PropertyInfo> _members = new SortedDictionary<int, PropertyInfo>();

		public MsgPackSerializer(Type type) : this(type, DefaultContext)
		{
		}

		public MsgPackSerializer(Type type, SerializationContext context)
		{
			_type = type;
			_context = context;
			// Non-public instance properties count too. Where two properties carry the same id,
			// the one enumerated later replaces the earlier one.
			foreach (PropertyInfo property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				MessagePackMemberAttribute member = (MessagePackMemberAttribute)Attribute.GetCustomAttribute(property, typeof(MessagePackMemberAttribute), true);
				if (member != null)
				{
					_members[member.Id] = property;
				}
			}
		}

		public static byte[] SerializeObject(object o)
		{
			if (o == null)
			{
				// A null root becomes the single nil byte without looking up a serializer.
				return new byte[] { MessagePackCode.Nil };
			}
			// The runtime type of o picks the serializer, not the declared type.
			return Get(o.GetType(), DefaultContext).Serialize(o);
		}

		public static T Deserialize<T>(byte[] data)
		{
			// A nil payload reads as null, which the cast accepts only when T is a reference or
			// nullable type.
			return (T)Get(typeof(T), DefaultContext).Deserialize(data);
		}

		public byte[] Serialize(object o)
		{
			ArrayBufferWriter<byte> buffer = new ArrayBufferWriter<byte>();
			MessagePackWriter writer = new MessagePackWriter(buffer);
			Write(ref writer, o, _context);
			// Flush commits the writer's pending bytes into buffer. Without it, WrittenSpan could
			// lack the tail of the output.
			writer.Flush();
			return buffer.WrittenSpan.ToArray();
		}

		public object Deserialize(byte[] data)
		{
			MessagePackReader reader = new MessagePackReader(new ReadOnlyMemory<byte>(data));
			return Read(ref reader, _type, _context);
		}

		private static MsgPackSerializer Get(Type type, SerializationContext context)
		{
			MsgPackSerializer serializer;
			// Locking makes two threads that first meet the same type store one serializer between
			// them.
			lock (context)
			{
				if (!context.Serializers.TryGetValue(type, out serializer))
				{
					serializer = new MsgPackSerializer(type, context);
					context.Serializers[type] = serializer;
				}
			}
			return serializer;
		}

		private static void Write(ref MessagePackWriter writer, object value, SerializationContext context)
		{
			if (value == null)
			{
				writer.WriteNil();
				return;
			}
			Type type = value.GetType();
			// Tested before the type code, because an enum reports its underlying type's code.
			// Every enum is written as an integer through Int64.
			if (type.IsEnum)
			{
				writer.Write(Convert.ToInt64(value));
				return;
			}
			switch (Type.GetTypeCode(type))
			{
				case TypeCode.Boolean: writer.Write((bool)value); return;
				case TypeCode.Char: writer.Write((char)value); return;
				case TypeCode.SByte:
				case TypeCode.Int16:
				case TypeCode.Int32:
				case TypeCode.Int64: writer.Write(Convert.ToInt64(value)); return;
				case TypeCode.Byte:
				case TypeCode.UInt16:
				case TypeCode.UInt32:
				case TypeCode.UInt64: writer.Write(Convert.ToUInt64(value)); return;
				case TypeCode.Single: writer.Write((float)value); return;
				case TypeCode.Double: writer.Write((double)value); return;
				case TypeCode.Decimal: writer.Write((double)(decimal)value); return;
				case TypeCode.String: writer.Write((string)value); return;
				case TypeCode.DateTime: writer.Write(((DateTime)value).ToBinary()); return;
			}
			// Must come before the ICollection test, since byte[] is also a collection and would
			// otherwise be written as an array of numbers.
			if (value is byte[])
			{
				writer.Write((byte[])value);
				return;
			}
			// Must come before ICollection, because a dictionary is also a collection and would
			// otherwise be written as an array.
			if (value is IDictionary)
			{
				IDictionary dictionary = (IDictionary)value;
				writer.WriteMapHeader(dictionary.Count);
				foreach (DictionaryEntry entry in dictionary)
				{
					Write(ref writer, entry.Key, context);
					Write(ref writer, entry.Value, context);
				}
				return;
			}
			if (value is ICollection)
			{
				ICollection collection = (ICollection)value;
				writer.WriteArrayHeader(collection.Count);
				foreach (object item in collection)
				{
					Write(ref writer, item, context);
				}
				return;
			}

			MsgPackSerializer serializer = Get(type, context);
			if (serializer._members.Count == 0)
			{
				// Any object that reaches this point needs at least one attributed property, so a
				// plain class with no attributes throws here.
				throw new SerializationException("Type " + type.FullName + " has no MessagePackMember properties");
			}
			if (context.SerializationMethod == SerializationMethod.Map)
			{
				writer.WriteMapHeader(serializer._members.Count);
				foreach (PropertyInfo property in serializer._members.Values)
				{
					writer.Write(property.Name);
					Write(ref writer, property.GetValue(value, null), context);
				}
				return;
			}
			int length = 0;
			foreach (int id in serializer._members.Keys)
			{
				// Members are sorted, so this ends at the largest id plus one. With ids 0, 2 and
				// 5, length is 6 and slots 1, 3 and 4 are written as nil.
				length = id + 1;
			}
			writer.WriteArrayHeader(length);
			for (int id = 0; id < length; id++)
			{
				PropertyInfo property;
				if (serializer._members.TryGetValue(id, out property))
				{
					Write(ref writer, property.GetValue(value, null), context);
				}
				else
				{
					writer.WriteNil();
				}
			}
		}

		private static object Read(ref MessagePackReader reader, Type type, SerializationContext context)
		{
			// Consumes the nil and gives null whatever the target type. ReadMember deals with nil
			// members before they reach here.
			if (reader.TryReadNil())
			{
				return null;
			}
			if (type == typeof(object))
			{
				return ReadAny(ref reader);
			}
			Type underlying = Nullable.GetUnderlyingType(type);
			if (underlying != null)
			{
				// A Nullable<int> target is read as a plain int.
				type = underlying;
			}
			if (type.IsEnum)
			{
				return Enum.ToObject(type, reader.ReadInt64());
			}
			switch (Type.GetTypeCode(type))
			{
				case TypeCode.Boolean: return reader.ReadBoolean();
				case TypeCode.Char: return reader.ReadChar();
				case TypeCode.SByte: return reader.ReadSByte();
				case TypeCode.Int16: return reader.ReadInt16();
				case TypeCode.Int32: return reader.ReadInt32();
				case TypeCode.Int64: return reader.ReadInt64();
				case TypeCode.Byte: return reader.ReadByte();
				case TypeCode.UInt16: return reader.ReadUInt16();
				case TypeCode.UInt32: return reader.ReadUInt32();
				case TypeCode.UInt64: return reader.ReadUInt64();
				case TypeCode.Single: return reader.ReadSingle();
				case TypeCode.Double: return reader.ReadDouble();
				case TypeCode.Decimal: return (decimal)reader.ReadDouble();
				case TypeCode.String: return reader.ReadString();
				case TypeCode.DateTime: return DateTime.FromBinary(reader.ReadInt64());
			}
			if (type == typeof(byte[]))
			{
				ReadOnlySequence<byte>? bytes = reader.ReadBytes();
				return bytes.HasValue ? bytes.Value.ToArray() : null;
			}
			if (type.IsArray)
			{
				Type element = type.GetElementType();
				int count = reader.ReadArrayHeader();
				Array array = Array.CreateInstance(element, count);
				for (int i = 0; i < count; i++)
				{
					array.SetValue(Read(ref reader, element, context), i);
				}
				return array;
			}

			TypeInfo typeInfo = new TypeInfo(type);
			if (typeInfo.IsGenericDictionary)
			{
				Type[] keyValue = type.GetInterface("System.Collections.Generic.IDictionary`2").GetGenericArguments();
				IDictionary dictionary = (IDictionary)Activator.CreateInstance(type.IsInterface ? typeof(Dictionary<,>).MakeGenericType(keyValue) : type);
				int count = reader.ReadMapHeader();
				for (int i = 0; i < count; i++)
				{
					object key = Read(ref reader, keyValue[0], context);
					// Keys go in through the indexer, so a repeated key keeps the last value read.
					dictionary[key] = Read(ref reader, keyValue[1], context);
				}
				return dictionary;
			}
			if (typeInfo.IsGenericList)
			{
				Type element = type.GetInterface("System.Collections.Generic.IList`1").GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(type.IsInterface ? typeof(List<>).MakeGenericType(element) : type);
				int count = reader.ReadArrayHeader();
				for (int i = 0; i < count; i++)
				{
					list.Add(Read(ref reader, element, context));
				}
				return list;
			}

			MsgPackSerializer serializer = Get(type, context);
			// True allows a non-public parameterless constructor. Members missing from the payload
			// keep whatever that constructor set.
			object result = Activator.CreateInstance(type, true);
			// The form is taken from the data, not from context.SerializationMethod, so bytes
			// written in either mode can be read.
			if (reader.NextMessagePackType == MessagePackType.Map)
			{
				int count = reader.ReadMapHeader();
				for (int i = 0; i < count; i++)
				{
					string name = reader.ReadString();
					PropertyInfo property = null;
					foreach (PropertyInfo candidate in serializer._members.Values)
					{
						// An ordinal, case-sensitive match on the property name. A name with no
						// member is skipped along with its value.
						if (candidate.Name == name)
						{
							property = candidate;
						}
					}
					if (property == null)
					{
						// Skip consumes the unread value so the next map key lines up.
						reader.Skip();
					}
					else
					{
						serializer.ReadMember(ref reader, result, property, context);
					}
				}
				return result;
			}
			int length = reader.ReadArrayHeader();
			// Position i fills the member with id i. With ids 0, 2 and 5 and a three-item array,
			// ids 0 and 2 are set, position 1 is skipped, and id 5 keeps its constructed value.
			for (int id = 0; id < length; id++)
			{
				PropertyInfo property;
				if (serializer._members.TryGetValue(id, out property))
				{
					serializer.ReadMember(ref reader, result, property, context);
				}
				else
				{
					reader.Skip();
				}
			}
			return result;
		}

		/// <summary>
		/// A nil leaves the member's default (MemberDefault), sets null (Null) or is refused (Prohibit).
		/// </summary>
		private void ReadMember(ref MessagePackReader reader, object target, PropertyInfo property, SerializationContext context)
		{
			if (reader.NextMessagePackType == MessagePackType.Nil)
			{
				reader.ReadNil();
				MessagePackMemberAttribute member = (MessagePackMemberAttribute)Attribute.GetCustomAttribute(property, typeof(MessagePackMemberAttribute), true);
				// The attribute is never null here, because _members holds only properties that
				// carry it.
				if (member.NilImplication == NilImplication.Prohibit)
				{
					throw new SerializationException("Member " + property.Name + " of " + _type.FullName + " may not be nil");
				}
				if (member.NilImplication == NilImplication.Null)
				{
					property.SetValue(target, null, null);
				}
				// With MemberDefault, the property keeps the value the constructor gave it.
				return;
			}
			property.SetValue(target, Read(ref reader, property.PropertyType, context), null);
		}

		private static object ReadAny(ref MessagePackReader reader)
		{
			switch (reader.NextMessagePackType)
			{
				case MessagePackType.Nil:
					reader.ReadNil();
					return null;
				case MessagePackType.Boolean:
					return reader.ReadBoolean();
				case MessagePackType.Integer:
					// Only the UInt64 code is kept unsigned, because such values may exceed
					// long.MaxValue. Every other integer encoding comes back as long.
					if (reader.NextCode == MessagePackCode.UInt64)
					{
						return reader.ReadUInt64();
					}
					return reader.ReadInt64();
				case MessagePackType.Float:
					// A 32-bit float is widened to double as well.
					return reader.ReadDouble();
				case MessagePackType.String:
					return reader.ReadString();
				case MessagePackType.Binary:
					ReadOnlySequence<byte>? bytes = reader.ReadBytes();
					return bytes.HasValue ? bytes.Value.ToArray() : null;
				case MessagePackType.Array:
					int count = reader.ReadArrayHeader();
					List<object> list = new List<object>(count);
					for (int i = 0; i < count; i++)
					{
						list.Add(ReadAny(ref reader));
					}
					return list;
				case MessagePackType.Map:
					int pairs = reader.ReadMapHeader();
					Dictionary<object, object> map = new Dictionary<object, object>(pairs);
					bool allStrings = true;
					for (int i = 0; i < pairs; i++)
					{
						object key = ReadAny(ref reader);
						// An empty map keeps allStrings true, so it comes back as an empty
						// Dictionary<string, object>. A single non-string key keeps the
						// Dictionary<object, object>.
						allStrings &= key is string;
						map[key] = ReadAny(ref reader);
					}
					if (!allStrings)
					{
						return map;
					}
					Dictionary<string, object> stringMap = new Dictionary<string, object>(pairs);
					foreach (KeyValuePair<object, object> pair in map)
					{
						stringMap[(string)pair.Key] = pair.Value;
					}
					return stringMap;
				default:
					// Any other token type, such as an extension, is skipped and read as null.
					reader.Skip();
					return null;
			}
		}
	}
}
