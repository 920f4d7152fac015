/*
 * A single grid cell of a bloc, with the direction a path enters it and the direction it leaves.
 */
using Fentanor.Enum;

namespace Fentanor.AI.Terrain
{
	public class BlocAtom
	{
		static int _id = 0;
		
		public int positionX = 0;
		public int positionY = 0;

		/// <summary>
		/// Taken from a static counter shared by all instances, so ids increase in creation order.
		/// </summary>
		public int id = _id++;
		public Direction enterDirection = Direction.NONE;
		public Direction exitDirection = Direction.NONE;

		public BlocAtom()
		{

		}

		public BlocAtom(int positionX, int positionY, Direction enterDirection, Direction exitDirection)
		{
			this.positionX = positionX;
			this.positionY = positionY;
			this.enterDirection = enterDirection;
			this.exitDirection = exitDirection;
		}
	}
}
