namespace Fentanor.Enum
{
    /// <summary>
    /// Where a behaviour tree variable is stored: per agent in the tree, in the agent's blackboard,
    /// shared by every tree, or in the node's own knowledge.
    /// </summary>
    public enum DataSourceEnum
    {
        BEHAVIOUR,
        BLACKBOARD,
        GLOBAL,
        NODE
    }
}
