using Json.Parser;

namespace Prisaro.Parser
{
	/// <summary>
	/// Reads a server field as a bool, whether the server sent a JSON bool or a string or number:
	/// true, "true" and "1" are true; anything else, or a missing field, is false.
	/// </summary>
	public static class StringBooleanParser
	{
		public static bool ParseField(JSON json, string key)
		{
			string value = json.ToString(key).ToLowerInvariant();
			return value == "true" || value == "1";
		}
	}
}
