namespace Fentanor.AI.Core.Msa.Module {
	/// <summary>
	/// A part of an agent; an agent holds at most one module of each Type().
	/// </summary>
	public interface IModule {

		Agent Owner { get; set; }

		void Initialize(Environment environment);

		void Update(Environment environment);

		void Reset();

		void Pause();

		void Resume();

		/// <summary>The type the agent files the module under.</summary>
		System.Type Type();
	}
}
