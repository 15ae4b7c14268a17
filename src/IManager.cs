/// <summary>
/// Marks a manager component of the game (BootSystem, NetworkManager, AudioManager, ...), the
/// objects that Toolbox publishes. No caller reaches a manager through it, so it asks for nothing.
/// </summary>
public interface IManager
{
}
