namespace Fentanor.AI.Core.Msa.Module.CutsceneTimeline
{
    /// <summary>
    /// What a cutscene timeline drives.
    /// </summary>
    public enum TimelineTypeEnum
    {
        CAMERA_FOV,
        ROTATION_FIXED,
        ROTATION_LOOKAT,
        ROTATION_CURVE
    }
}
