using System;

namespace BraroBex
{
    /// <summary>
    /// The tag of JSON Binary containers
    /// </summary>
    public enum JSONBinaryTag
    {
        /// <summary>
        /// Array is a list of nodes
        /// </summary>
        Array = 1,

        /// <summary>
        /// Class has a set of nodes
        /// </summary>
        Class = 2,

        /// <summary>
        /// Value is a string value
        /// </summary>
        Value = 3,

        /// <summary>
        /// IntValue is a number containing integer data
        /// </summary>
        IntValue = 4,

        /// <summary>
        /// DoubleValue is a number containing double data
        /// </summary>
        DoubleValue = 5,

        /// <summary>
        /// BoolValue is a boolean value
        /// </summary>
        BoolValue = 6,

        /// <summary>
        /// FloatValue is a number containing float data
        /// </summary>
        FloatValue = 7
    }
}
