/*
 * Holds the viral-type names for Facebook and SMS as compile-time strings.
 */
namespace Cymetec
{
    public class CymetecPlatformConstants
    {
        public const string kFacebookViralType = "Facebook";
        public const string kSmsViralType = "SMS";
    }

}
