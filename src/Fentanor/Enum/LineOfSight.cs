namespace Fentanor.Enum
{
    /// <summary>
    /// How the occluder map was captured.
    /// </summary>
    public enum LineOfSight
    {
        CameraDepth
    }
}
