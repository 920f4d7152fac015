using UnityEngine;

using Signal;

namespace Fentanor.AI.Core
{
	/// <summary>
	/// What an agent's body does in the world: the locomotion module steers it and the
	/// environment reads its pose.
	/// </summary>
	public interface IActor
	{
		Vector3 position { get; set; }
		Quaternion orientation { get; set; }
		Vector3 direction { get; }
		GameObject gameObject { get; }
		Rigidbody rigidBody { get; set; }
		float bodyRadius { set; }
		Signal<IActor> destinationReached { get; }

		void MoveTo(ref Vector3 position, float sqrStopDistance);
		void LookAt(ref Vector3 position);
		void MoveForward(float sqrStopDistance);
		void Restore();
		void Stop();
		/// <summary>Called when an environment step starts, before Update.</summary>
		void StartUpdate();
		void Update(float fps, float deltaTime);
	}
}
