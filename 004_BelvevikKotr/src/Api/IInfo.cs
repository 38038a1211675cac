/*
 * Declares one member, IsFresh, returning whether an instance counts as fresh.
 */
namespace Belvevik.Kotr.Api
{
	public interface IInfo 
	{
		bool IsFresh();
	}
}
