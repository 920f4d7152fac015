namespace Fentanor.Debug
{
	/// <summary>
	/// Log categories; single bits, tested against FentanorDebug.debugLevel.
	/// </summary>
	public enum FentanorLogType : uint
	{
		CUSTOM = 1 << 0
	}

	/// <summary>
	/// Log levels; single bits, tested against FentanorDebug.priorityLevel.
	/// </summary>
	public enum LogLevel : uint
	{
		LOG = 1 << 0,
		WARNING = 1 << 1,
		ERROR = 1 << 2,
		EXCEPTION = 1 << 3
	}
}
