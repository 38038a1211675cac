/*
 * Panel contract with one hook, called when its network request completes; IPendingPanel extends
 * it.
 */
namespace Belvevik
{
    namespace Shared
    {
        namespace UI
        {
            namespace Widget
            {
                namespace API
                {
                    public interface INetworkRequestPanel
                    {
                        void OnNetworkRequestComplete();
                    }
                }
            }
        }
    }
}
