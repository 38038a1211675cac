// Stand-in for adjust's AdjustConfig (not the real library): app token and environment that Adjust.start is given.
namespace com.adjust.sdk
{
    public class AdjustConfig
    {
        public AdjustConfig(string appToken, AdjustEnvironment environment)
        {
            this.appToken = appToken;
            this.environment = environment;
        }

        public string appToken { get; private set; }

        public AdjustEnvironment environment { get; private set; }
    }
}
