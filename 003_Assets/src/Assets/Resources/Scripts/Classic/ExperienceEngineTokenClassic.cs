// A token of the Classic board (EE): in Quick mode its way into the home stretch stays locked until the player cuts a token; walks home at the end.
namespace EE
{
    public class ExperienceEngineTokenClassic : ExperienceEngineHomeStretchToken
    {
        public void SetMode(ExperienceEngineClassic.Modes newMode, int newLastNormalCell)
        {
            SetLockingMode(newMode == ExperienceEngineClassic.Modes.Quick, newLastNormalCell);
        }

        public void EmitTrail()
        {
            PlayTrail();
        }

        public void MoveToCorner(ExperienceEngineCell[] cells)
        {
            MoveToCorner(cells, 0);
        }
    }
}
