/*
 * Declares one operation that turns a key and a source string into a string.
 */
namespace Belvevik.Server.System
{
	public interface IEncoder
	{
		string Encode(string key, string source);
	}
}
