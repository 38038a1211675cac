/*
 * Widget contract for registering a parameterless OnSpeedUpSubmit callback, in the same
 * single-setter form as ICancelAction, so the handler gets no detail of the speedup.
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
                    public delegate void OnSpeedUpSubmit();

                    public interface ISpeedupAction
                    {
                        void SetOnSpeedUpCallback(OnSpeedUpSubmit callback);
                    }
                }
            }
        }
    }
}
