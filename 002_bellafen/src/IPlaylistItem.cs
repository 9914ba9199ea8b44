/// <summary>
/// An entry a Playlist can select.
/// </summary>
public interface IPlaylistItem
{
    /// <summary>
    /// Chance of the item being taken when the playlist reaches it: 0 skips it, 1 always takes it.
    /// </summary>
    float Probability { get; }
}
