namespace Prisaro.Service
{
	/// <summary>
	/// The kinds of asset that the asset pool keeps.
	/// </summary>
	public enum AssetType
	{
		PREFAB_ASSET
	}
}
