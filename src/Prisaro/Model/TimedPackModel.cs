using System.Collections.Generic;
using Ownion.Model;
using Prisaro.Type;

namespace Prisaro.Model
{
	/// <summary>
	/// The timed packs of the store and those offered to the player, first offered first.
	/// </summary>
	public class TimedPackModel : AbstractStateModel
	{
		public List<TimedPack> timedPacks = new List<TimedPack>();
		public List<PlayerTimedPack> playerTimedPacks = new List<PlayerTimedPack>();
		public PlayerTimedPack currentPlayerTimedPack;
		public string currentTimedPackOrigin;

		/// <summary>
		/// The next pack to offer, left in the list; null when there is none.
		/// </summary>
		public PlayerTimedPack PeekPlayerTimedPack()
		{
			return playerTimedPacks.Count > 0 ? playerTimedPacks[0] : null;
		}

		public TimedPack GetTimedPackById(uint id)
		{
			return timedPacks.Find(timedPack => timedPack.id == id);
		}

		public void RemovePlayerTimedPackByTimedPackId(uint id)
		{
			playerTimedPacks.RemoveAll(playerTimedPack => playerTimedPack.timedPackId == id);
		}
	}
}
