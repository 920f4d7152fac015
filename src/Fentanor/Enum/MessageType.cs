namespace Fentanor.Enum
{
    /// <summary>
    /// Kinds of worker-thread messages. The worker handles every kind up to UPDATE in a first pass
    /// and the others after it, and keys a message on targetId * 100 + kind, so the order matters
    /// and every value stays below 100.
    /// </summary>
    public enum MessageType
    {
        NONE,
        SYNC_VISUAL,
        UNSYNC_VISUAL,
        UPDATE,
        COMPUTE_VISION,
        COMPUTE_AUDIO,
        COMPUTE_ACTIVATION,
        COMPUTE_NAVZONE,
        COMPUTE_NAVMESH,
        SYNC_AUDIO,
        UNSYNC_AUDIO,
        SYNC_CAPSULE,
        UNSYNC_CAPSULE,
        SYNC_POLYGON,
        UNSYNC_POLYGON,
        SET_ACTIVE,
        SET_PASSIVE,
        ENTER_LOCKED_ZONE,
        EXIT_LOCKED_ZONE,
        ENTER_NAVMESH,
        EXIT_NAVMESH
    }
}
