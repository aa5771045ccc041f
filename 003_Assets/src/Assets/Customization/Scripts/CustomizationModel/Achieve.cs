/// <summary>
/// The achievements service the project context makes once. The game defines no achievements, so it holds none.
/// </summary>
public class Achieve
{
}
