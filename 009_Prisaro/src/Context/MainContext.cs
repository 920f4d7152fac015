using UnityEngine;
using Ownion.Context;
using OwnionMusic.Context;
using Prisaro.Service;
using ZalriRo.Context;
using ZalriRo.Type;

namespace Prisaro.Context
{
	/// <summary>
	/// The game's context: binds the game's models, controllers and services and plugs the
	/// performance and music extensions.
	/// </summary>
	public class MainContext : AbstractContext
	{
		public PerformanceParameterLibrary perfLibrary = null;

		public override void Bind()
		{
			PlugExtension(new PerfExtension(perfLibrary));
			PlugExtension(new MusicContextExtension());
		}

		public override void BindServices()
		{
			RegisterService(new MSDKPrimaryStoreService());
		}
	}
}
