/*
 * Condition on a blackboard-bound string that passes when the string is null or empty. The info
 * text shows the parameter through its string conversion.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace NodeCanvas.Tasks.Conditions
{
    [Category("✫ Blackboard")]
    public class CheckStringNullOrEmpty : ConditionTask
    {
        [BlackboardOnly]
        public BBParameter<string> value;

        protected override string info
        {
            get { return (string)value; }
        }

        protected override bool OnCheck()
        {
            return string.IsNullOrEmpty(value.value);
        }
    }
}
