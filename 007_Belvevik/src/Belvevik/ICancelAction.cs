/*
 * Widget contract for registering an OnCancelSubmit callback. The delegate takes no arguments, so
 * the handler gets no data about the cancelled action.
 */
using UnityEngine;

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
                    public delegate void OnCancelSubmit();

                    public interface ICancelAction
                    {
                        void SetOnCancelCallback(OnCancelSubmit callback);
                    }
                }
            }
        }
    }
}
