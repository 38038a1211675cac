/*
 * Nests two int-backed enums with explicit values starting at zero, so an unset Store reads as
 * Apple and an unset Gender as Unknown.
 */
namespace Cymetec
{
    public class CymetecPlatformEnums
    {
        public enum Store : int
        {
            Apple = 0,
            Google = 1,
            Amazon = 2
        }

        public enum Gender : int
        {
            Unknown = 0,
            Male = 1,
            Female = 2,
            Other = 3
        }
    }
}
