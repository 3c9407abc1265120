namespace NAudioService.Shared.Enums
{
    /// <summary>
    /// Playback state of an AudioObject.
    /// </summary>
    public enum PlayStatus
    {
        Play,
        Pause,
        Stop
    }
}
