/*
 * Holds one storage key constant, distinct from PlayerPrefKeys.HasLoginData so the two never
 * collide.
 */
namespace Belvevik
{
    namespace Kotr
    {
        namespace ClientSideStorage
        {
            public static class ICloudKeys
            {
                public const string ICloudLoginAvailable = "KotR-ic-HasLoginData";
            };
        }
    }
}
