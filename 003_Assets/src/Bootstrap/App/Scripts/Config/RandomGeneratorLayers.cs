/// <summary>
/// The independent random streams of CustomRandomGenerator, one per layer.
/// </summary>
public enum RandomGeneratorLayers
{
    Gameplay
}
