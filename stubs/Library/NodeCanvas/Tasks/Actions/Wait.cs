// Stand-in for NodeCanvas's Wait task (not the real library): runs for waitTime seconds, then succeeds.
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace NodeCanvas.Tasks.Actions
{
    [Category("✫ Utility")]
    public class Wait : ActionTask
    {
        public BBParameter<float> waitTime = 1f;

        protected override void OnUpdate()
        {
            if (elapsedTime >= waitTime.value)
            {
                EndAction(true);
            }
        }
    }
}
