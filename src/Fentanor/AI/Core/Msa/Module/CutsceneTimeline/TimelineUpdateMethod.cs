namespace Fentanor.AI.Core.Msa.Module.CutsceneTimeline
{
    /// <summary>
    /// How a timeline reaches its value: eased from start to end value, set at once, or read from
    /// an animation curve.
    /// </summary>
    public enum TimelineUpdateMethod
    {
        INTERPOLATION,
        FIXED,
        ANIMATION_CURVE
    }
}
