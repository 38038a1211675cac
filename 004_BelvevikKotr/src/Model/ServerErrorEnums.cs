/*
 * Named platform error and status codes with explicit values, grouped in ranges; the negative
 * values are the malformed-response cases.
 */
namespace Belvevik.Kotr.Model
{
    public class ServerErrorEnums
    {
        public enum Platform
        {
            /// <summary>
            /// No member has the value 0, so a default-initialised value names nothing.
            /// </summary>
            MALFORMED_ERROR_RESPONSE = -3,
            MALFORMED_RESPONSE = -2,
            DUPLICATE_ACCOUNT = 10,
            INVALID_PASSWORD = 11,
            USER_NOT_FOUND = 12,
            DUPLICATE_INSTANCE_ACCOUNT_NAME = 13,
            VALUE_ERROR = 14,
            INVALID_ACCOUNT_ID = 15,
            INVALID_SESSION_ID = 16,
            INVALID_EMAIL = 17,
            DUPLICATE_EMAIL = 18,
            INVALID_INSTANCE_ACCOUNT_NAME = 19,
            USER_INACTIVE = 20,
            AUTH_SHARD_NOT_FOUND_FOR_USER = 21,
            MASTER_SESSION_PASSWORD_EXPIRED = 22,

            INVALID_ORDER_ID = 31,
            DUPLICATE_ORDER = 32,

            INVALID_GAME_INSTANCE_ID = 40,
            UNSUPPORTED_AUTH_METHOD = 50,

            ALREADY_CHANGED_YOUR_NAME = 108,

            /// <summary>
            /// SUCCESS is 200. HttpClient's give-up status 503 numerically equals
            /// SERVICE_UNAVAILABLE, while its timeout status 408 has no member here.
            /// </summary>
            SUCCESS = 200,
            AUTHORIZATION_IN_PROGRESS = 210,
            PAYMENT_NEEDS_RETRY = 301,

            NOT_AUTHENTICATED = 401,
            ACCESS_DENIED_AFTER_AUTHENTICATION = 403,

            UNKNOWN_ERROR = 500,
            GAME_SERVICE_ERROR = 501,

            SERVICE_UNAVAILABLE = 503
        }


    }
}
