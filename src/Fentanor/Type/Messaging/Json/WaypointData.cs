namespace Fentanor.Type.Messaging.Json
{
    /// <summary>
    /// Waypoint data of the messaging layer; the path controller only names it.
    /// </summary>
    public class WaypointData
    {
    }
}
