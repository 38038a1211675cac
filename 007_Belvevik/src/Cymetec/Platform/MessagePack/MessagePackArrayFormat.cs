using System;
using Cymetec.Platform.MessagePack;

namespace Cymetec.Platform.MessagePack
{
    /// <summary>
    /// Enum that contains how nil values are represented in an array serialized object.
    /// 
    /// NilImplication.MemberDefault = The member's default value should be used
    /// NilImplication.Null = The member is nullable. Use null for the instance value.
    /// NilImplication.Prohibit = The member cannot be null. Throw an exception.
    /// </summary>
    public enum NilImplication
    {
        /// <summary>
        /// MemberDefault is 0, so default(NilImplication) is MemberDefault.
        /// </summary>
        MemberDefault,
        Null,
        Prohibit
    }

    /// <summary>
    /// Enum values that contains how an object should be represented in Messagepack data.
    /// 
    /// SerializationMethod.Array = Fast binary serialization
    /// SerializationMethod.Map = String interpretable data representation in readable fields
    /// </summary>
    public enum SerializationMethod
    {
        /// <summary>
        /// Array is 0, so default(SerializationMethod) is Array. Array form relies on member
        /// position, not field names.
        /// </summary>
        Array,
        Map
    }
}
