/*
 * Popout slider contract and the widget show/hide callback types. The slider is configured with
 * SetState and SetImages, and it reports submit, cancel and change through int-valued callbacks.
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
                    public delegate void OnSliderSubmit(int sliderValue);

                    public delegate void OnSliderCancel(int sliderValue);

                    /// <summary>
                    /// This int-valued OnSliderChange is distinct from the long-valued one in the
                    /// Settlement UI API namespace, so a file that imports both must qualify the
                    /// name.
                    /// </summary>
                    public delegate void OnSliderChange(int sliderValue);

                    /// <summary>
                    /// These four delegates receive the ShowableWidget itself, so one handler can
                    /// serve several widgets; IShowable registers them.
                    /// </summary>
                    public delegate void OnHideStarted(ShowableWidget widget);
                    public delegate void OnHideComplete(ShowableWidget widget);
                    public delegate void OnShowStarted(ShowableWidget widget);
                    public delegate void OnShowComplete(ShowableWidget widget);

                    public interface IPopoutSlider
                    {
                        void SetState(string title, int min, int max, int limit, int currentValue);

                        void SetImages(string left, string right);
                        
                        void AddOnSubmitCallback(OnSliderSubmit callback, bool preRemove = true);

                        void AddOnCancelCallback(OnSliderCancel callback, bool preRemove = true);

                        void AddSliderChangeCallback(OnSliderChange callback, bool preRemove = true);

                    }
                }
            }
        }
    }
}
