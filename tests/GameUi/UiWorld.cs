using Ownion.Model;
using Player.Scenes;
using Prisaro.Context;
using UnityEngine;
using UnityEngine.UI;

namespace Tests.GameUi
{
	/// <summary>The main scene as the Player builds it, used through the Player's input lines.</summary>
	public abstract class UiWorld : World
	{
		protected MainContext main;

		protected void StartMain()
		{
			main = MainScene.Build();
			PlayerLoop.RunFrames(5);
		}

		protected void Play(params string[] lines)
		{
			foreach (string line in lines) Player.Input.Play(line);
		}

		protected T Model<T>() where T : IModel
		{
			return main.models.GetModel<T>();
		}

		/// <summary>The text of a shown object; null when it is hidden.</summary>
		protected string Text(string name)
		{
			GameObject go = GameObject.Find(name);
			return go == null ? null : go.GetComponent<Text>().text;
		}

		protected T Widget<T>(string name)
		{
			return GameObject.Find(name).GetComponent<T>();
		}
	}
}
