namespace Fentanor.Enum
{
	/// <summary>
	/// Quarter turns in clockwise order, so adding 1 modulo 4 turns a direction by 90 degrees
	/// (UnitBloc.Rotate). NONE lies outside 0..3.
	/// </summary>
	public enum Direction
	{
		RIGHT = 0,
		DOWN = 1,
		LEFT = 2,
		UP = 3,
		NONE = 4
	}
}
