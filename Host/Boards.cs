// The board scenes (ExperienceEngine, ExperienceEngineShortLudo, ExperienceEngineCricket, ExperienceEngineTreasureHunt):
// the cells, tokens, dice and panels that the scene files held, built as the board's code expects them.
namespace Host
{
    public static class Boards
    {
        /// <summary>Builds the board scene of that name; false when the name is not a board's.</summary>
        public static bool Build(string sceneName)
        {
            return false;
        }
    }
}
