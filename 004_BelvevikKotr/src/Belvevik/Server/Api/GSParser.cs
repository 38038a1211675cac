namespace Belvevik.Server.Api
{
	/// <summary>
	/// Responsible for turning json into client side objects
	/// </summary>
	public interface GSParser<T>
	{
		// key of the parsed item
		string Key { get; }
		
		// function used to convert it from json to the model class
		T Parse(JsonNode inputJson);
	}
}
