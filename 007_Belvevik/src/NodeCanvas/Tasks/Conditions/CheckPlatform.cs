/*
 * Condition that passes when Unity's Application.platform at run time equals the chosen
 * RuntimePlatform. The info text shows the chosen platform's name.
 */
using Belvevik.Lumberjack;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Tasks.Conditions
{

	[Category("KOTR")]
	public class CheckPlatform : ConditionTask
    {
		public BBParameter<RuntimePlatform> value;

		protected override string info
		{
			get { return value.value.ToString() ; }
		}

		protected override bool OnCheck()
		{
            return value.value == Application.platform;
		}
	}
}
