using Xunit;

/// <summary>
/// The game keeps its state in statics (Mirabex.Data, Toolbox, the engine's scene), so its tests run one at a time.
/// </summary>
[CollectionDefinition("Game", DisableParallelization = true)]
public class GameCollection
{
}
