/*
 * Holds an error's type, numeric code, category, message and optional JSON data, and compares
 * errors by code and category alone.
 */
#region Namespaces

#endregion

namespace Belvevik.Server.Api
{
    public class GSError
    {
        #region Enums

        public enum ErrorType
        {
            NETWORK,
            SERVER,
            UNKNOWN
        }

        #endregion

        #region Constructors/Initialization/Cleanup

        public GSError()
        {
        }

        #endregion

        #region Public Properties

        public ErrorType Type { get; internal set; }

        public int Code { get; internal set; }

        public string Category { get; internal set; }

        public string Message { get; internal set; }

        public JsonNode Data { get; internal set; }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Type, Message and Data play no part in equality, so two errors with the same Code and
        /// Category are equal. The exact-type check means a subclass instance passed as obj is
        /// never equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (null == obj)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != typeof (GSError))
            {
                return false;
            }

            var error = (GSError) obj;
            return Code == error.Code &&
                   Category == error.Category;
        }

        /// <summary>
        /// Combines the same two fields that Equals compares, counting a null Category as 0, so
        /// equal errors get the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            return Code.GetHashCode() ^
                   (Category != null ? Category.GetHashCode() : 0);
        }

        public override string ToString()
        {
            return string.Format(
                "[GSError: Type={0}, Code={1}, Category={2}, Message={3}]", Type,
                Code, Category, Message);
        }

        #endregion
    }
}
