/*
 * Widget contract that exposes a paired InitWidgetMediator and DestroyWidgetMediator to set up and
 * tear down its mediator.
 */
namespace Belvevik
{
    namespace Shared
    {
        namespace UI
        {
            namespace API
            {
                public interface IMediatedWidget
                {
                    void InitWidgetMediator();

                    void DestroyWidgetMediator();
                }
            }
        }
    }
}
