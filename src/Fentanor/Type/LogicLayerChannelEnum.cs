namespace Fentanor.Type
{
    /// <summary>
    /// Channel of a logic layer: visual effects or sound effects.
    /// </summary>
    public enum LogicLayerChannelEnum
    {
        FX,
        SFX
    }
}
