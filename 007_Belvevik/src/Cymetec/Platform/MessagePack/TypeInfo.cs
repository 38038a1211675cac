/*
 * Classifies a type as a serializable generic collection when it implements IList<T> or
 * IDictionary<K,V>, found by the interface's full generic name.
 */
using System;

namespace Cymetec.Platform.MessagePack
{
	public class TypeInfo
	{
		public TypeInfo(Type type)
		{
			IsGenericList = (type.GetInterface("System.Collections.Generic.IList`1") != null);
			IsGenericDictionary = (type.GetInterface("System.Collections.Generic.IDictionary`2") != null);
			IsSerializableGenericCollection = IsGenericList || IsGenericDictionary;
		}

		public bool IsGenericList { get; set; }

		public bool IsGenericDictionary { get; set; }

		public bool IsSerializableGenericCollection { get; set; }
	}
}
