namespace Ownion.Event
{
    /// <summary>
    /// This interface is used by all event for dispatching them.
    /// </summary>
    public interface IEvent
    {
        /// <summary>
        /// The id identifies the event when it is dispatched.
        /// </summary>
        int id { get; }
    }
}
