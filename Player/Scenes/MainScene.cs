using UnityEngine;
using UnityEngine.UI;
using Prisaro.Context;
using ZalriRo.Mediator;
using ZalriRo.Type;

namespace Player.Scenes
{
	/// <summary>
	/// The game's scene: the context, the terrain and camera that the graphics tuner works on, and the
	/// screens' mediators.
	/// </summary>
	public static class MainScene
	{
		public static MainContext Build()
		{
			GameObject context = Scene.Object("MainContext");
			MainContext main = context.AddComponent<MainContext>();
			main.perfLibrary = Resources.Load<PerformanceParameterLibrary>("PerformanceParameterLibrary");

			GameObject terrain = Scene.Object("Terrain");
			terrain.AddComponent<Terrain>();
			GameObject camera = Scene.Object("Main Camera");
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();

			GameObject perf = Scene.Object("PerformanceDebug");
			perf.AddComponent<PerformanceDebugMediator>().t = perf.AddComponent<Text>();

			MainScreens.Build();

			context.SetActive(true);
			terrain.SetActive(true);
			camera.SetActive(true);
			perf.SetActive(true);
			MainScreens.Wake();
			return main;
		}
	}
}
