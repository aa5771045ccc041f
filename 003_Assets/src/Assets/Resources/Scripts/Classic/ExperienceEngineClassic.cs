/*
 * Runs the classic board game on top of ExperienceEngine, in a Normal or a Quick mode chosen by
 * SetGameMode. It maps each token's relative position to a 1-based board cell using per-player
 * start cells and home-stretch ranges, then builds the cell paths for ordinary moves, for cut
 * tokens sent back to their corner and for moves into home. The per-player home-stretch lock flags
 * are shared by the path mapping and the unlock methods, and Start must run first because it fills
 * those flags and relativeHomeStretchStart. Cut tokens go through vfxSequencer at TopPriorityVFX,
 * and the slot is released only when the cut token finishes moving. In Quick mode, the first cut
 * by each attacker colour plays an animation that removes the victim's locked home-cell graphic
 * and shows its arrow strip.
 */
using static LPUnidux;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace EE
{
    public class ExperienceEngineClassic : ExperienceEngine
    {
        /// <summary>
        /// Priority used both to queue a cut in SendCutTokenToCorner and to report it done in
        /// HandleCutToken, so the two calls must keep the same value.
        /// </summary>
        protected const int TopPriorityVFX = 4;

        /// <summary>
        /// Relative position given special treatment while a player's home stretch is locked: it
        /// maps to the cell just before that player's start cell. It is also passed to every token
        /// when LockHomeStretchForAllPlayers switches them to Quick.
        /// </summary>
        public int lastNormalCell;

        /// <summary>
        /// Per-mode settings read by SetGameMode, which applies every entry whose mode matches the
        /// requested one.
        /// </summary>
        [Serializable]
        public struct ModeProperties
        {
            public Modes mode;
            public bool unlockTokensAtStart;
            public int numOfTokensToUnlock;
            public bool lockHomeStretchAtStart;
            public Sprite background;
            public GameObject arrowStrip;
            public GameObject[] lockedHomeCell;
        }

        public enum Modes
        {
            Normal,
            Quick
        }

        public SpriteRenderer backgroundRenderer;
        public ModeProperties[] modesProperties;

        /// <summary>
        /// Home-stretch cell ranges indexed by playerId - 1; start and end are 1-based cell
        /// numbers, so the code subtracts 1 before indexing cells.
        /// </summary>
        public PlayerHomeStretch[] playerHomeStretchCells = new PlayerHomeStretch[] {
            GameModes.Classic.HomeStretchCells.Player1,
            GameModes.Classic.HomeStretchCells.Player2,
            GameModes.Classic.HomeStretchCells.Player3,
            GameModes.Classic.HomeStretchCells.Player4
        };

        /// <summary>
        /// One less than the smallest home-stretch start. Relative positions at or above it fall in
        /// the home stretch, and main-track indexes above it wrap back to the board's beginning.
        /// </summary>
        int relativeHomeStretchStart;

        /// <summary>
        /// Indexed by playerId - 1 and sized by playerCorners.Length; every entry is true after
        /// Start, and all become false when a mode locks the home stretch.
        /// </summary>
        bool[] isHomeStretchUnlockedForPlayer;
        /// <summary>
        /// Indexed by playerId - 1; entries stay null for seats that had no graphic spawned.
        /// </summary>
        GameObject[] lockedHomeCellGraphics;
        GameObject[] arrowstripGraphics;
        /// <summary>
        /// Seconds HandleCutToken waits after starting the cut effect before it moves the token.
        /// </summary>
        public float cutTokenVFXLength = 2.0f;

        /// <summary>
        /// InitCellData runs after base.Start so that relativeHomeStretchStart is set before any
        /// path is mapped; all players start unlocked until SetGameMode locks them.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            InitCellData();
            AssertData();

            isHomeStretchUnlockedForPlayer = new bool[playerCorners.Length];
            for (int i = 0; i < isHomeStretchUnlockedForPlayer.Length; i++)
            {
                isHomeStretchUnlockedForPlayer[i] = true;
            }
        }

        /// <summary>
        /// The scan starts at 72, so only home-stretch starts below 72 lower the result; with no
        /// player entries it stays 72 and relativeHomeStretchStart becomes 71.
        /// </summary>
        void InitCellData()
        {
            int min = 72;
            foreach (var item in playerHomeStretchCells)
            {
                min = item.start < min ? item.start : min;
            }
            relativeHomeStretchStart = min - 1;
        }

        protected override void AssertData()
        {
            base.AssertData();

            string error;

            error = 72.ToString();
        }

        void SetBackgroundImage(Sprite sprite)
        {
            backgroundRenderer.sprite = sprite;
        }

        /// <summary>
        /// The loop index i is 0-based and is passed as the player argument; the first numOfTokens
        /// tokens of each player are unlocked and then marked as being in the safe zone.
        /// </summary>
        void UnlockTokensAtStart(int numOfTokens)
        {
            for (int i = 0, count = activePlayerIds.Count; i < count; i++)
            {
                for (int j = 0; j < numOfTokens; ++j)
                {
                    UnlockTokenToDoorstep(i, j);
                    TokenEnteredSafeZone(i, j);
                }
            }
        }

        /// <summary>
        /// Clearing cutTokensShort lets the Quick first-cut animation play again for every colour.
        /// The old graphics are destroyed before the arrays are rebuilt at playerCorners.Length, so
        /// seats without an active player keep null entries.
        /// </summary>
        void ShowLockedHomeCells(GameObject[] graphic, GameObject arrowStrip)
        {
            cutTokensShort.Clear();
            if (lockedHomeCellGraphics != null)
            {
                if (lockedHomeCellGraphics.Length > 0)
                {
                    foreach (var homeCell in lockedHomeCellGraphics)
                    {
                        if (homeCell != null) { GameObject.Destroy(homeCell); }
                    }
                }
            }

            if (arrowstripGraphics != null)
            {
                if (arrowstripGraphics.Length > 0)
                {
                    foreach (var homeCell in arrowstripGraphics)
                    {
                        if (homeCell != null) { GameObject.Destroy(homeCell); }
                    }
                }
            }

            lockedHomeCellGraphics = new GameObject[playerCorners.Length];
            arrowstripGraphics = new GameObject[playerCorners.Length];
            for (int i = 1; i <= activePlayerIds.Count; i++)
            {
                // Home-stretch cell numbers are 1-based, so 1 is subtracted to index cells.
                int firstCellIndex = playerHomeStretchCells[activePlayerIds[i] - 1].start - 1;
                int lastCellIndex = playerHomeStretchCells[activePlayerIds[i] - 1].end - 1;
                ExperienceEngineCell firstCell = cells[firstCellIndex];
                ExperienceEngineCell lastCell = cells[lastCellIndex];
                // The direction runs from the last home cell toward the first one, and Atan2 gives
                // its angle from the x-axis. Subtracting 90 degrees rotates the arrow strip so its
                // up axis points along that direction.
                Vector3 dir = (firstCell.transform.position - lastCell.transform.position);
                float angle = Mathf.Atan2(dir.y, dir.x);
                Quaternion rot = Quaternion.Euler(0, 0, Mathf.Rad2Deg * angle - 90);

                // With four players each seat takes graphic[i - 1]. Otherwise the first player
                // takes graphic[0] and each later one takes graphic[i]; for two players that means
                // graphic[0] and graphic[2].
                if (activePlayerIds.Count == 4)
                {
                    lockedHomeCellGraphics[activePlayerIds[i] - 1] = SpawnGenericVFX(graphic[i - 1], firstCell.transform.position, firstCell.transform.localRotation);
                    arrowstripGraphics[activePlayerIds[i] - 1] = SpawnGenericVFX(arrowStrip, firstCell.transform.position, rot);
                }
                else
                {
                    if (i == 1)
                    {
                        lockedHomeCellGraphics[activePlayerIds[i] - 1] = SpawnGenericVFX(graphic[i - 1], firstCell.transform.position, firstCell.transform.localRotation);
                    }
                    else
                    {
                        lockedHomeCellGraphics[activePlayerIds[i] - 1] = SpawnGenericVFX(graphic[i], firstCell.transform.position, firstCell.transform.localRotation);
                    }
                    arrowstripGraphics[activePlayerIds[i] - 1] = SpawnGenericVFX(arrowStrip, firstCell.transform.position, rot);
                }
            }
        }

        /// <summary>
        /// Destroys only the locked-cell graphics and leaves the arrow strips. It relies on
        /// ShowLockedHomeCells having assigned lockedHomeCellGraphics.
        /// </summary>
        void RemoveLockedHomeCells()
        {
            for (int i = 0; i < lockedHomeCellGraphics.Length; i++)
            {
                if (lockedHomeCellGraphics[i] != null)
                {
                    GameObject.Destroy(lockedHomeCellGraphics[i]);
                }
            }
        }

        /// <summary>
        /// The flag array is recreated, so every seat becomes locked, including seats with no
        /// active player. ToArray gives a snapshot of each player's token list, and tokensByPlayer
        /// is keyed from 1, hence i + 1.
        /// </summary>
        void LockHomeStretchForAllPlayers()
        {
            isHomeStretchUnlockedForPlayer = new bool[playerCorners.Length];
            for (int i = 0; i < playerCorners.Length; i++)
            {
                var tokens = tokensByPlayer[i + 1].ToArray();
                foreach (ExperienceEngineToken temp in tokens)
                {
                    var token = (ExperienceEngineTokenClassic)temp;
                    token.SetMode(ExperienceEngineClassic.Modes.Quick, lastNormalCell); ;
                }

                isHomeStretchUnlockedForPlayer[i] = false;
            }
        }

        /// <summary>
        /// Started only when vfxSequencer runs the callback queued by SendCutTokenToCorner. If the
        /// player or token is invalid it stops before registering the callbacks that release the
        /// VFX slot.
        /// </summary>
        System.Collections.IEnumerator HandleCutToken(int playerNumber, int token, int otherPlayerNumber, int otherToken)
        {
            int playerId = GetPlayerID(playerNumber);
            int otherPlayerId = GetPlayerID(otherPlayerNumber);
            if (playerId == -1 || otherPlayerId == -1)
            {
                yield break;
            }

            if (!ValidTokenIndex(playerId, token) || !ValidTokenIndex(otherPlayerId, otherToken))
            {
                yield break;
            }

            ExperienceEngineTokenClassic thisToken = (ExperienceEngineTokenClassic)tokensByPlayer[playerId][token];
            if (LPStore.State.Mode.CurrentMode == ModesState.Modes.TREASURE)
            {
                thisToken.ShowLeftGemCellVFX();
            }
            // The return path and the current cell are both read before MoveToCorner changes the
            // token's position.
            ExperienceEngineCell[] tokenPathCells = GetTokenPathCellsToCorner(playerId, thisToken);
            ExperienceEngineCell currentCell = GetCellFromRelativePos(playerId, thisToken.GetRelativePosition(), token);

            Color attackerColor = playerColors[otherPlayerId - 1];
            // The attacker's first home cell is where the Quick first-cut blast is aimed.
            int firstHomeCellIndex = playerHomeStretchCells[otherPlayerId - 1].start - 1;
            ExperienceEngineCell firstHomeCell = cells[firstHomeCellIndex];
            HandleCutTokenVFX(thisToken.transform, attackerColor);
            // curMode holds the enum value from SetGameMode, so 1 is Quick.
            if (curMode == 1)
            {
                StartCoroutine(HandleFirstCutTokenVFX(thisToken.transform, attackerColor, firstHomeCell.transform, (otherPlayerId - 1)));
            }
            yield return new WaitForSeconds(cutTokenVFXLength);

            // Passing 52 is excluded here by the token's current position, not by a step count.
            if (isHomeStretchUnlockedForPlayer[playerId - 1] && thisToken.GetCurrentPosition() != 52)
            {
                thisToken.SetCanTokenGoToHome(true);
            }

            thisToken.EmitTrail();
            thisToken.MoveToCorner(tokenPathCells);
            // A destination of null tells HandleMultiTokenInCell that the token only leaves its
            // current cell.
            HandleMultiTokenInCell(thisToken, currentCell, null);

            // Register callback
            thisToken.EndOfMovementEvent += (cell) =>
            {
                DidCutTokenCallback(playerNumber, token, otherPlayerNumber, otherToken);
            };

            thisToken.EndOfMovementEvent += (cell) =>
            {
                vfxSequencer.VfxDoneCallback(TopPriorityVFX);
            };
        }

        /// <summary>
        /// Here playerId is the 0-based seat index (otherPlayerId - 1 in HandleCutToken). The whole
        /// sequence runs only when the attacker colour's string is not yet a key, and the key is
        /// added at the end. With the default cutTokenVFXLength of 2 seconds, the token starts
        /// moving before the sequence, which takes about 2.4 seconds, is over.
        /// </summary>
        protected IEnumerator HandleFirstCutTokenVFX(Transform targetTransform, Color attackerColor, Transform transform, int playerId)
        {
            if (!cutTokensShort.ContainsKey(attackerColor.ToString()))
            {
                // VFX blast for first cut in Quick game.
                VFXColorizer cutTokenVFXColorizerQuick = firstCutVFXShort.GetComponent<VFXColorizer>();
                if (cutTokenVFXColorizerQuick != null)
                {
                    cutTokenVFXColorizerQuick.SetColor(attackerColor);
                }
                VFXQuickFirstCut script = firstCutVFXShort.GetComponent<VFXQuickFirstCut>();
                script.SetTarget(transform);
                // Every arrow strip is switched to idle while the blast plays and switched back to
                // looping afterwards.
                foreach (var item in arrowstripGraphics)
                {
                    if (item!=null)
                    {
                        item.GetComponent<Animator>().SetBool("GoToIdle", true);
                        item.GetComponent<Animator>().SetBool("GoToLoop", false);
                    }
                }
                GameObject activeFirstCutVFXQuick = SpawnGenericVFX(firstCutVFXShort, targetTransform.position, Quaternion.identity);
                // The staged waits (0.65, 0.5, 0.75 and 0.5 seconds) order the steps: animate the
                // locked cell, show the arrow strip, destroy the locked cell, then resume looping.
                yield return new WaitForSeconds(0.65f);
                lockedHomeCellGraphics[playerId].GetComponent<Animator>().enabled = true;

                
                yield return new WaitForSeconds(0.5f);
                arrowstripGraphics[playerId].SetActive(true);

                yield return new WaitForSeconds(0.75f);
                Destroy(lockedHomeCellGraphics[playerId]);

                yield return new WaitForSeconds(0.5f);
                foreach (var item in arrowstripGraphics)
                {
                    if (item!=null)
                    {
                        item.GetComponent<Animator>().SetBool("GoToLoop", true);
                        item.GetComponent<Animator>().SetBool("GoToIdle", false);
                    }
                }
                 cutTokensShort[attackerColor.ToString()] = 1;

            }
        }

        /// <summary>
        /// Each of the 1..steps positions goes through GetFinalTargetPos and is then mapped to a
        /// cell. Home-stretch cells are allowed only when the player's stretch is unlocked and the
        /// token may go home. Zero steps gives an empty path.
        /// </summary>
        protected override ExperienceEngineCell[] GetTokenPathCells(int playerId, ExperienceEngineToken token, int steps)
        {
            ExperienceEngineTokenClassic classicToken = (ExperienceEngineTokenClassic)token;
            int tokenRelativePos = classicToken.GetRelativePosition();
            List<int> path = new List<int>();

            for (int i = 1; i <= steps; i++)
            {
                int nextRelRos = classicToken.GetFinalTargetPos(tokenRelativePos + i);
                int curNextCellIndex = GetCellIndexFromRelativeTokenPos(playerId, nextRelRos, isHomeStretchUnlockedForPlayer[playerId - 1] && classicToken.GetCanTokenGoToHome());
                path.Add(curNextCellIndex);
            }

            return GetCellsFromIndexes(path.ToArray());
        }

        /// <summary>
        /// Walks backward from one below the token's position down to 1, so the path leaves out the
        /// current cell and the corner. For example, position 4 gives the cells for 3, 2 and 1.
        /// </summary>
        ExperienceEngineCell[] GetTokenPathCellsToCorner(int playerId, ExperienceEngineTokenClassic token)
        {
            int tokenRelativePos = token.GetRelativePosition();
            List<int> path = new List<int>();
            for (int cellInd = tokenRelativePos - 1; cellInd > 0; cellInd--)
            {
                int curNextCellIndex = GetCellIndexFromRelativeTokenPos(playerId, cellInd);
                path.Add(curNextCellIndex);
            }

            return GetCellsFromIndexes(path.ToArray());
        }

        /// <summary>
        /// Builds on the Quick mapping and passes the lock state in, rather than reading the
        /// player's flag.
        /// </summary>
        int GetCellIndexFromRelativeTokenPos(int playerId, int relativePos, bool isHomeStretchUnlocked)
        {
            int cellIndex = GetCellIndexFromRelativeTokenPosQuick(playerId, relativePos, isHomeStretchUnlocked);
            //re-calc again to avoid locked home stretch with quick magic
            if (!isHomeStretchUnlocked)
            {
                int index = playerId - 1;
                if (cellIndex == playerHomeStretchCells[index].start)
                { //When home stretch is locked we want the pass the first home cell, and use the normal start cell
                    cellIndex = playerStartCells[index];
                }
            }
            return cellIndex;
        }

        /// <summary>
        /// Returns a 1-based cell number, or 0 for the corner; callers subtract 1 to index cells.
        /// On the main track the result is relativePos + start - 1, wrapped by
        /// relativeHomeStretchStart. For example, with relativeHomeStretchStart at 50 and start
        /// cell 14, relative position 40 gives 53, which wraps to 3.
        /// </summary>
        int GetCellIndexFromRelativeTokenPosQuick(int playerId, int relativePos, bool isHomeStretchUnlocked)
        {
            int index = playerId - 1;

            if (relativePos == 0)
            {
                return 0;
            }

            if (relativePos == lastNormalCell && !isHomeStretchUnlocked)
            {
                // The cell before the start cell; when the start cell is 1 this would be 0, so it
                // wraps to lastNormalCell instead.
                int tempStart = playerStartCells[index] - 1;
                if (tempStart == 0)
                {
                    tempStart = lastNormalCell;
                }
                return tempStart;
            }

            int startCellIndex = playerStartCells[index];
            int cellIndex;
            if (relativePos >= relativeHomeStretchStart)
            {
                // The first home-stretch relative position maps to the stretch's start cell, and
                // each later one maps one cell further along.
                int homeStretchIndex = relativePos - relativeHomeStretchStart;
                cellIndex = playerHomeStretchCells[index].start + homeStretchIndex;
            }
            else
            {
                cellIndex = relativePos + (startCellIndex - 1);       //because the start cell is playerStartCells[index] and not 0
                if (cellIndex > relativeHomeStretchStart)
                {
                    cellIndex -= relativeHomeStretchStart;
                }
            }

            return cellIndex;
        }   

        /// <summary>
        /// Same mapping as the Quick version, but it reads the lock from
        /// isHomeStretchUnlockedForPlayer. It has no step that swaps a home-stretch start for the
        /// start cell.
        /// </summary>
        protected override int GetCellIndexFromRelativeTokenPos(int playerId, int relativePos)
        {
            int index = playerId - 1;

            if (relativePos == 0)
            {
                return 0;
            }

            if (relativePos == lastNormalCell && !isHomeStretchUnlockedForPlayer[index])
            {
                int tempStart = playerStartCells[index] - 1;
                if (tempStart == 0)
                {
                    tempStart = lastNormalCell;
                }
                return tempStart;
            }

            int startCellIndex = playerStartCells[index];

            int cellIndex;
            if (relativePos >= relativeHomeStretchStart)
            {
                int homeStretchIndex = relativePos - relativeHomeStretchStart;
                cellIndex = playerHomeStretchCells[index].start + homeStretchIndex;
            }
            else
            {
                cellIndex = relativePos + (startCellIndex - 1);       //because the start cell is playerStartCells[index] and not 0
                if (cellIndex > relativeHomeStretchStart)
                {
                    cellIndex -= relativeHomeStretchStart;
                }
            }

            return cellIndex;
        }

        /// <summary>
        /// Returns null for relative position 57 and for the corner (index 0). As a side effect it
        /// may set the token's can-go-home flag, even when it is only called to look up a cell.
        /// </summary>
        protected override ExperienceEngineCell GetCellFromRelativePos(int playerId, int tokenRelativePosition, int token)
        {
            if (tokenRelativePosition == 57)
            {
                return null;
            }
            ExperienceEngineTokenClassic tempToken = (ExperienceEngineTokenClassic)tokensByPlayer[playerId][token];
            if (isHomeStretchUnlockedForPlayer[playerId - 1] && tempToken.GetCurrentPosition() != 52)
            {
                tempToken.SetCanTokenGoToHome(true);
            }
            
            int cellInd = GetCellIndexFromRelativeTokenPos(playerId, tokenRelativePosition, isHomeStretchUnlockedForPlayer[playerId - 1] && tempToken.GetCanTokenGoToHome());

            if (cellInd == 0)
            {

                return null;
            }
            ExperienceEngineCell returnCell = cells[cellInd - 1];
            
            return returnCell;
        }
        /// <summary>
        /// Only queues the work. HandleCutToken starts when the sequencer grants TopPriorityVFX and
        /// releases it after the token's movement ends.
        /// </summary>
        public void SendCutTokenToCorner(int playerNumber, int token, int otherPlayerNumber, int otherToken)
        {
            vfxSequencer.QueueVFXWithCallback(TopPriorityVFX, () =>
            {
                StartCoroutine(HandleCutToken(playerNumber, token, otherPlayerNumber, otherToken));
            });
        }

        /// <summary>
        /// Waits 3.3 seconds after arrival before reporting the move as done.
        /// </summary>
        IEnumerator ReachHomeCallback(int playerNumber, int token, int steps)
        {
            yield return new WaitForSeconds(3.3f);
            DidMoveTokenCallback(playerNumber, token, steps);
        }

        /// <summary>
        /// Invalid players or tokens are ignored silently. Multi-token handling runs before the
        /// move, so the source cell is read while the token still occupies it.
        /// </summary>
        public override void MoveTokenImmediate(int playerNumber, int token, int steps)
        {
            int playerId = GetPlayerID(playerNumber);
            if (playerId == -1)
            {
                return;
            }

            if (!ValidTokenIndex(playerId, token))
            {
                return;
            }

            ExperienceEngineTokenClassic classicToken = (ExperienceEngineTokenClassic)tokensByPlayer[playerId][token];
            // The 52 check here applies to the step count, while other methods check the token's
            // position.
            if (isHomeStretchUnlockedForPlayer[playerId - 1] && steps != 52)
            {
                classicToken.SetCanTokenGoToHome(true);
            }
            int tokenRelativePos = classicToken.GetRelativePosition();
            int tokenFinalPos = classicToken.GetFinalTargetPos(tokenRelativePos + steps);

            ExperienceEngineCell currentCell = GetCellFromRelativePos(playerId, tokenRelativePos, token);
            ExperienceEngineCell toCell = GetCellFromRelativePos(playerId, tokenFinalPos, token);
            HandleMultiTokenInCell(classicToken, currentCell, toCell);
            if (toCell != null)
            {
                // The token is given tokenRelativePos + steps as its new position, not
                // tokenFinalPos.
                classicToken.MoveToCell(toCell, true, tokenRelativePos + steps);
            }

            // A 57-step move with no target cell is sent home with steps 1, which gives
            // MoveTokenToHome an empty path.
            if (toCell == null && steps == 57)
            {
                MoveTokenToHome(playerNumber, token, 1);
            }
        }

        /// <summary>
        /// The path covers steps - 1 cells, and MoveToHome is given 57 as the token's final
        /// position. The current cell is read before the move so multi-token handling sees the old
        /// cell.
        /// </summary>
        public void MoveTokenToHome(int playerNumber, int token, int steps)
        {
            int playerId = GetPlayerID(playerNumber);

            if (playerId == -1)
            {
                return;
            }

            if (!ValidTokenIndex(playerId, token))
            {
                return;
            }

            int stepsToFirstHomeCell = steps - 1;
            ExperienceEngineTokenClassic classicToken = (ExperienceEngineTokenClassic)tokensByPlayer[playerId][token];
            ExperienceEngineCell[] tokenPathCells = GetTokenPathCells(playerId, classicToken, stepsToFirstHomeCell);
            ExperienceEngineCell currentCell = GetCellFromRelativePos(playerId, classicToken.GetRelativePosition(), token);

            classicToken.MoveToHome(tokenPathCells, 57);
            HandleMultiTokenInCell(classicToken, currentCell, null);

            // Register callback
            classicToken.EndOfMovementEvent += (cell) =>
            {
                StartCoroutine(ReachHomeCallback(playerNumber, token, steps));
                SetPlayerEmoji(playerNumber, EmojiState.Happy);
            };
        }

        /// <summary>
        /// curMode becomes 0 for Normal and 1 for Quick, which HandleCutToken checks. On a resumed
        /// game tokens are not pre-unlocked. When lockHomeStretchAtStart is false, the lock flags
        /// keep their earlier values.
        /// </summary>
        public void SetGameMode(Modes mode, bool isResumeGame = false)
        {
            if (mode == Modes.Normal)
            {
                curMode = Convert.ToInt32(Modes.Normal);
            }
            else
            {
                curMode = Convert.ToInt32(Modes.Quick);
            }

            for (int i = 0; i < modesProperties.Length; ++i)
            {
                var mp = modesProperties[i];
                if (mp.mode == mode)
                {
                    ResetTokens(false);
                    ResetCells();

                    // Unlock some tokens if any
                    if (mp.unlockTokensAtStart && !isResumeGame)
                    {
                        UnlockTokensAtStart(mp.numOfTokensToUnlock);
                    }

                    // Set background
                    SetBackgroundImage(mp.background);

                    if (mp.lockHomeStretchAtStart)
                    {
                        LockHomeStretchForAllPlayers();
                        if (mp.lockedHomeCell != null)
                        {
                            ShowLockedHomeCells(mp.lockedHomeCell, mp.arrowStrip);
                        }
                        else
                        {
                            RemoveLockedHomeCells();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When isResume is 1, the graphics are put straight into the state the Quick first-cut
        /// animation ends in: no locked cell and a looping arrow strip. The tokens' can-go-home
        /// flags are not set here; GetCellFromRelativePos and MoveTokenImmediate set them later.
        /// </summary>
        public void UnlockHomeStretchImmediately(int playerNumber, int isResume)
        {
            int playerId = GetPlayerID(playerNumber);

            if (playerId == -1)
            {
                return;
            }
            if (isResume == 1)
            {
                Destroy(lockedHomeCellGraphics[playerId - 1]);
                arrowstripGraphics[playerId - 1].SetActive(true);
                arrowstripGraphics[playerId - 1].GetComponent<Animator>().SetBool("GoToIdle", false);
                arrowstripGraphics[playerId - 1].GetComponent<Animator>().SetBool("GoToLoop", true);
            }
            var tokens = tokensByPlayer[playerId].ToArray();
            foreach (ExperienceEngineToken temp in tokens)
            {
                var token = (ExperienceEngineTokenClassic)temp;
                token.UnlockHomeStretch();
            }

            isHomeStretchUnlockedForPlayer[playerId - 1] = true;
        }

        /// <summary>
        /// Unlike UnlockHomeStretchImmediately, this does not touch the graphics. It sets
        /// can-go-home only for tokens whose current position is 51 or lower, and other tokens keep
        /// their flag.
        /// </summary>
        public void UnlockHomeStretch(int playerNumber)
        {
            int playerId = GetPlayerID(playerNumber);

            if (playerId == -1)
            {
                return;
            }

            var tokens = tokensByPlayer[playerId].ToArray();
            foreach (ExperienceEngineToken temp in tokens)
            {
                var token = (ExperienceEngineTokenClassic)temp;
                token.UnlockHomeStretch();
                if (token.GetCurrentPosition() <= 51)
                {
                    token.SetCanTokenGoToHome(true);
                }
            }

            isHomeStretchUnlockedForPlayer[playerId - 1] = true;
        }
    }
}
