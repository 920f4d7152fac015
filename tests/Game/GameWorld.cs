using Ownion.Model;
using Ownion.Service;
using Player.Scenes;
using Prisaro.Context;
using UnityEngine;

namespace Tests.Game
{
	/// <summary>The main scene as the Player builds it, run until the context has started.</summary>
	public abstract class GameWorld : World
	{
		protected MainContext main;

		protected void StartMain()
		{
			main = MainScene.Build();
			PlayerLoop.RunFrames(3);
		}

		protected T Model<T>() where T : IModel
		{
			return main.models.GetModel<T>();
		}

		protected T Service<T>() where T : AbstractService
		{
			return (T)main.services.Find(service => service is T);
		}
	}
}
