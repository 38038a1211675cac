/*
 * Holds a per-type MessagePack serializer cache along with the chosen layout, arrays by default or
 * maps, which the cache depends on.
 */
using System;
using System.Collections.Generic;

namespace Cymetec.Platform.MessagePack
{
	public class SerializationContext
	{
		private SerializationMethod _serializationMethod;

		public SerializationContext()
		{
			Serializers = new Dictionary<Type, MsgPackSerializer>();
			_serializationMethod = SerializationMethod.Array;
		}

		internal Dictionary<Type, MsgPackSerializer> Serializers { get; private set; }

		public SerializationMethod SerializationMethod
		{
			get
			{
				return _serializationMethod;
			}

			set
			{
				if (_serializationMethod != value)
				{
					switch (value)
					{
					case SerializationMethod.Array:
					case SerializationMethod.Map:
						_serializationMethod = value;
						break;

					default:
						throw new ArgumentOutOfRangeException("value");
					}

					// Switching layout discards serializers built for the old one; setting the
					// current value, or an invalid value that throws, keeps the cache.
					Serializers = new Dictionary<Type, MsgPackSerializer>();
				}
			}
		}
	}
}
