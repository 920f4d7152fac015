using Ownion.Service;
using UnityEngine;

namespace Prisaro.Service
{
	/// <summary>
	/// Loads the game's art from Resources by path.
	/// </summary>
	public class LoadAssetService : AbstractService
	{
		public override void Start()
		{
			ChangeUpdateMode(ServiceUpdateMode.MONITORING);
		}

		public Sprite LoadSpriteAsset(string path)
		{
			return Resources.Load<Sprite>(path);
		}

		public override void Update() {}

		public override void Stop() {}
	}
}
