/*
 * Takes an Action to register as a level-load listener.
 */
namespace Uniject
{
	using System;

	public interface ILevelLoadListener
	{
		void registerListener (Action action);
	}
}
