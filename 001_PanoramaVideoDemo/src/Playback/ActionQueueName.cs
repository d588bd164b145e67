namespace PanoramaVideoDemo.Playback
{
    /// <summary>
    /// Player actions queued and run one after another.
    /// </summary>
    public enum ActionQueueName
    {
        load,
        play,
        pause,
        seek
    }
}
