namespace System
{
	/// <summary>
	/// Rebuilds a delegate as another delegate type of the same signature (for example an
	/// animation-completed callback as a TweenGroup completion handler), bound to the same target.
	/// </summary>
	public static class DigitDelegate
	{
		public static Delegate CreateDelegate(Type type, object target, Delegate method)
		{
			return Delegate.CreateDelegate(type, target, method.Method);
		}
	}
}
