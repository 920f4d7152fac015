using Fentanor.AI.Core.Msa;

namespace Fentanor.Type {
	/// <summary>
	/// A letter posted from one agent's mailbox to another's.
	/// </summary>
	public interface IMail {
		Agent sender { get; }
		string title { get; }
	}
}
