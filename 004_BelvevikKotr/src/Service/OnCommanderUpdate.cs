/*
 * Declares a callback that receives one CommanderData and returns nothing.
 */
using Belvevik.Kotr.Model;

namespace Belvevik.Kotr.Service
{
	public delegate void OnCommanderUpdate (CommanderData commander);
}
