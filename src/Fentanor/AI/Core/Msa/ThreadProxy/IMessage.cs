namespace Fentanor.AI.Core.Msa.ThreadProxy
{
    /// <summary>
    /// A request or answer exchanged with the worker thread, addressed to one agent.
    /// </summary>
    public interface IMessage
    {
        uint targetId { get; }
    }
}
