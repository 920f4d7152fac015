namespace Prisaro.Type
{
	/// <summary>
	/// A timed pack offered to the player until serverEndDate (unix seconds).
	/// </summary>
	public class PlayerTimedPack
	{
		public uint timedPackId;
		public int serverEndDate;
	}
}
