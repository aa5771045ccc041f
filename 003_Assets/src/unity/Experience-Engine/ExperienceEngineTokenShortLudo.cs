// A token of the Short Ludo board (EE): in Short mode its way into the home stretch stays locked until the player cuts a token; leaves a trail as it moves.
namespace EE
{
    public class ExperienceEngineTokenShortLudo : ExperienceEngineHomeStretchToken
    {
        public void SetMode(ExperienceEngineShortLudo.Modes newMode, int newLastNormalCell)
        {
            SetLockingMode(newMode == ExperienceEngineShortLudo.Modes.Short, newLastNormalCell);
        }

        /// <summary>
        /// Trail behind the token; the engine passes the steps moved (0 when the token is sent back to its corner)
        /// </summary>
        public void EmitTrail(int steps)
        {
            PlayTrail();
        }
    }
}
