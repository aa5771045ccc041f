// A token whose way into the home stretch may stay locked until the player cuts a token (Classic's Quick mode, Short Ludo's Short mode); walks home at the end.
using UnityEngine;

namespace EE
{
    public abstract class ExperienceEngineHomeStretchToken : ExperienceEngineToken
    {
        [SerializeField]
        private Transform homePosition;

        [SerializeField]
        private ParticleSystem trail;

        private bool isLockingMode;
        private int lastNormalCell;
        private bool isHomeStretchUnlocked = true;
        private bool canTokenGoToHome = true;

        public override void MoveToCell(ExperienceEngineCell cell, bool instantMove, int relativePosition)
        {
            base.MoveToCell(cell, instantMove, GetFinalTargetPos(relativePosition));
        }

        public override void MoveAlongPath(ExperienceEngineCell[] cells, int finalRelativePosition)
        {
            base.MoveAlongPath(cells, GetFinalTargetPos(finalRelativePosition));
        }

        /// <summary>
        /// In the locking mode the home stretch starts closed to this token
        /// </summary>
        protected void SetLockingMode(bool lockingMode, int newLastNormalCell)
        {
            isLockingMode = lockingMode;
            lastNormalCell = newLastNormalCell;
            isHomeStretchUnlocked = !lockingMode;
            canTokenGoToHome = isHomeStretchUnlocked;
        }

        public void UnlockHomeStretch()
        {
            isHomeStretchUnlocked = true;
        }

        public void SetCanTokenGoToHome(bool value)
        {
            canTokenGoToHome = value;
        }

        public bool GetCanTokenGoToHome()
        {
            return canTokenGoToHome;
        }

        public int GetCurrentPosition()
        {
            return currentPosition;
        }

        /// <summary>
        /// While the home stretch is closed to this token, a position past the last normal cell goes round the board again
        /// </summary>
        public int GetFinalTargetPos(int relativePosition)
        {
            bool mayEnterHomeStretch = isHomeStretchUnlocked && canTokenGoToHome;
            if (isLockingMode && !mayEnterHomeStretch && lastNormalCell > 0 && relativePosition > lastNormalCell)
            {
                return relativePosition % lastNormalCell;
            }

            return relativePosition;
        }

        protected void PlayTrail()
        {
            if (trail != null)
            {
                trail.Play();
            }
        }

        public void MoveToHome(ExperienceEngineCell[] cells, int relativeHomePosition)
        {
            Vector3[] path = new Vector3[cells.Length + 1];
            for (int i = 0; i < cells.Length; ++i)
            {
                path[i] = cells[i].GetDefaultTransform().position;
            }
            path[cells.Length] = homePosition != null ? homePosition.position : transform.position;

            InitMoveTowards(path, relativeHomePosition, false);
            EnableCollisionWithCells(cells, false);
        }
    }
}
