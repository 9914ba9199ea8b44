/// <summary>
/// What playing a sound does while the same sound already plays on the target.
/// Stored as int in saved sound definitions, so keep the order.
/// </summary>
public enum SoundConcurrency
{
    /// <summary>
    /// Play alongside the running one.
    /// </summary>
    Parallel,

    /// <summary>
    /// Stop the running one first.
    /// </summary>
    StopFormer,

    /// <summary>
    /// Don't play while one is running.
    /// </summary>
    Block,
}
