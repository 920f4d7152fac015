namespace Fentanor.Enum
{
	/// <summary>
	/// When a perception (vision, audition) is computed.
	/// </summary>
	public enum UpdateMethod
	{
		ON_CALL,
		ON_MOVE,
		ON_UPDATE
	}
}
