/*
 * Constant storage key strings for social login state and a has-login-data flag. Sharing these
 * constants keeps every read and write of each key in step.
 */
namespace Belvevik
{
    namespace Kotr
    {
        namespace ClientSideStorage
        {
            public static class PlayerPrefKeys
            {
                public const string SocialLoginHasBeenUsed = "KotR-UsedLocalSocialBefore";
                public const string SocialLoginUserID = "KotR-LocalSocialID";
                public const string SocialLoginUserName = "KotR-LocalSocialUserName";
                public const string SocialLoginHideGameCenterStartupLogin = "KotR-HideStartupGameCenterButton";
                public const string HasLoginData = "KotR-pp-HasLoginData";
            };
        }
    }
}
