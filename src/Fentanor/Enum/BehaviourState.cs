namespace Fentanor.Enum
{
    /// <summary>
    /// State of a behaviour node for one agent.
    /// </summary>
    public enum BehaviourState
    {
        INITIALIZE,
        IN_PROGRESS,
        SUCCESS,
        FAILURE
    }
}
