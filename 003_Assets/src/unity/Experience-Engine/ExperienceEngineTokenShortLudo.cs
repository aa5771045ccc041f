// A token of the Short Ludo board (EE): in Short mode its way into the home stretch stays locked until the player cuts a token; leaves a trail as it moves.
using UnityEngine;

namespace EE
{
    public class ExperienceEngineTokenShortLudo : ExperienceEngineToken
    {
        [SerializeField]
        private Transform homePosition;

        [SerializeField]
        private ParticleSystem trail;

        private ExperienceEngineShortLudo.Modes mode = ExperienceEngineShortLudo.Modes.Normal;
        private int lastNormalCell;
        private bool isHomeStretchUnlocked = true;
        private bool canTokenGoToHome = true;
        private int trailSteps;

        protected override void Awake()
        {
            // the token prefab held its player element, animator and sprite; a token made in code makes its own
            if (GetComponent<Animator>() == null)
            {
                gameObject.AddComponent<Animator>();
            }
            if (GetComponentInChildren<SpriteRenderer>(true) == null)
            {
                gameObject.AddComponent<SpriteRenderer>();
            }
            ExperienceEnginePlayerElement playerElement = GetComponent<ExperienceEnginePlayerElement>();
            if (playerElement == null)
            {
                playerElement = gameObject.AddComponent<ExperienceEnginePlayerElement>();
            }
            if (playerElement.GetSpriteGameObjects().Length == 0)
            {
                // as the editor does when the element is added: it takes the sprites to colour
                gameObject.SendMessage("Reset");
            }

            base.Awake();
        }

        public override void MoveToCell(ExperienceEngineCell cell, bool instantMove, int relativePosition)
        {
            base.MoveToCell(cell, instantMove, GetFinalTargetPos(relativePosition));
        }

        public override void MoveAlongPath(ExperienceEngineCell[] cells, int finalRelativePosition)
        {
            base.MoveAlongPath(cells, GetFinalTargetPos(finalRelativePosition));
        }

        public void SetMode(ExperienceEngineShortLudo.Modes newMode, int newLastNormalCell)
        {
            mode = newMode;
            lastNormalCell = newLastNormalCell;
            isHomeStretchUnlocked = mode == ExperienceEngineShortLudo.Modes.Normal;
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
            if (mode == ExperienceEngineShortLudo.Modes.Short && !mayEnterHomeStretch && lastNormalCell > 0 && relativePosition > lastNormalCell)
            {
                return relativePosition % lastNormalCell;
            }

            return relativePosition;
        }

        /// <summary>
        /// Trail behind the token; the number of steps spaces its particles (0 when the token is sent back to its corner)
        /// </summary>
        public void EmitTrail(int steps)
        {
            trailSteps = steps;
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
