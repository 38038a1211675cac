// Stand-in for NodeCanvas's SetVariable task (not the real library): copies a value into a blackboard variable and succeeds.
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace NodeCanvas.Tasks.Actions
{
    [Category("✫ Blackboard")]
    public class SetVariable<T> : ActionTask
    {
        [BlackboardOnly]
        public BBParameter<T> valueA;
        public BBParameter<T> valueB;

        protected override string info
        {
            get { return valueA + " = " + valueB; }
        }

        protected override void OnExecute()
        {
            valueA.value = valueB.value;
            EndAction(true);
        }
    }
}
