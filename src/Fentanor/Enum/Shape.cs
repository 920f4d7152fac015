namespace Fentanor.Enum
{
	/// <summary>
	/// Collision shape of a body.
	/// </summary>
	public enum Shape
	{
		SPHERE,
		BOX
	}
}
