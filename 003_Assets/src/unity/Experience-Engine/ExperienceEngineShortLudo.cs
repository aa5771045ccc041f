/*
 * Drives the board for a Ludo variant that runs in a normal or a short mode. SetGameMode applies
 * the matching ModeProperties entry: it resets tokens and cells, optionally unlocks tokens, swaps
 * the background and, when asked, locks every player's home stretch and spawns lock and
 * arrow-strip graphics on each active player's first home-stretch cell. While a player's stretch
 * is locked, the relative-to-absolute cell mapping sends tokens back around the ring at
 * lastNormalCell instead of into the stretch. UnlockHomeStretch and UnlockHomeStretchImmediately
 * lift the lock for one player. Cuts are queued on the VFX sequencer at TopPriorityVFX and release
 * it once the cut token has walked back to its corner.
 */
using System.Collections;
using System.Collections.Generic;
using GameModes.ShortLudo;
using UnityEngine;

namespace EE {
    public class ExperienceEngineShortLudo : ExperienceEngine {
        /// <summary>
        /// Cast to int and stored in curMode, so Normal is 0 and Short is 1; HandleCutToken plays
        /// the first-cut sequence only when curMode is 1.
        /// </summary>
        public enum Modes {
            Normal,
            Short,
        }

        /// <summary>
        /// SetGameMode applies every entry whose mode matches, in array order.
        /// </summary>
        [System.Serializable]
        public struct ModeProperties {
            public Modes mode;
            public bool unlockTokensAtStart;
            /// <summary>
            /// When unlockTokensAtStart is set and the game is not being resumed, token indexes 0
            /// through numOfTokensToUnlock - 1 of each player are unlocked.
            /// </summary>
            public int numOfTokensToUnlock;
            public bool lockHomeStretchAtStart;
            public Sprite background;
            public GameObject arrowStrip;
            /// <summary>
            /// ShowLockedHomeCells reads this per seat: with four players entries 0 to 3 are used
            /// in order, and with fewer players the entry at index 1 is skipped.
            /// </summary>
            public GameObject[] lockedHomeCell;
        }

        /// <summary>
        /// Relative position at which a token with a locked home stretch is sent to the cell before
        /// its own start cell instead of entering the stretch; it is also passed to each token by
        /// SetMode(Short).
        /// </summary>
        public int lastNormalCell;
        /// <summary>
        /// Indexed by player ID minus one. Start and end are 1-based cell numbers, so 1 is
        /// subtracted before indexing cells.
        /// </summary>
        public PlayerHomeStretch[] playerHomeStretchCells = new PlayerHomeStretch[] {
            HomeStretchCells.Player1,
            HomeStretchCells.Player2,
            HomeStretchCells.Player3,
            HomeStretchCells.Player4,
        };
        protected const int TopPriorityVFX = 4;

        /// <summary>
        /// Relative positions at or above this value map into the home stretch, and ring positions
        /// that land above it wrap back to 1; set by InitCellData.
        /// </summary>
        int relativeHomeStretchStart;
        public float cutTokenVFXLength = 2.0f;

        public SpriteRenderer backgroundRenderer;
        public ModeProperties[] modesProperties;

        /// <summary>
        /// Indexed by player ID minus one. It is all true after Start and all false after
        /// LockHomeStretchForAllPlayers.
        /// </summary>
        bool[] isHomeStretchUnlockedForPlayer;
        /// <summary>
        /// Spawned instances indexed by player ID minus one; entries for seats that are not active
        /// stay null.
        /// </summary>
        GameObject[] lockedHomeCellGraphics;
        GameObject [] arrowstripGraphics;

        /// <summary>
        /// The unlock flags start all true, so home stretches stay open until a mode with
        /// lockHomeStretchAtStart is applied.
        /// </summary>
        protected override void Start() {
            base.Start();
            InitCellData();
            AssertData();
            isHomeStretchUnlockedForPlayer = new bool[playerCorners.Length];
            for (var i = 0; i < isHomeStretchUnlockedForPlayer.Length; i++) {
                isHomeStretchUnlockedForPlayer[i] = true;
            }
        }

        /// <summary>
        /// Takes the smallest home-stretch start across all players, capped at 48, and subtracts
        /// one; for example, if the smallest start is 37, positions from 36 upward count as
        /// home-stretch positions.
        /// </summary>
        void InitCellData() {
            var firstHomeStretchCellIndex = 48;
            foreach (var homeStretchCell in playerHomeStretchCells) {
                firstHomeStretchCellIndex = homeStretchCell.start < firstHomeStretchCellIndex ? homeStretchCell.start : firstHomeStretchCellIndex;
            }
            relativeHomeStretchStart = firstHomeStretchCellIndex - 1;
        }

        protected override void AssertData() {
            base.AssertData();
        }

        void SetBackgroundImage(Sprite sprite) {
            backgroundRenderer.sprite = sprite;
        }

        /// <summary>
        /// Calls UnlockTokenToDoorstep and TokenEnteredSafeZone with loop values 0 to Count - 1 as
        /// the player argument and 0 to numOfTokens - 1 as the token.
        /// </summary>
        void UnlockTokensAtStart(int numOfTokens) {
            int numPlayers = this.activePlayerIds.Count;
            for (var playerId = 0; playerId < numPlayers; playerId++) {
                for (var token = 0; token < numOfTokens; token++) {
                    UnlockTokenToDoorstep(playerId, token, false);
                    TokenEnteredSafeZone(playerId, token);
                }
            }
        }

        void ShowLockedHomeCells(GameObject [] graphic, GameObject arrowStrip) {
            
            // Clearing the per-attacker record lets HandleFirstCutTokenVFX play its sequence again
            // for every colour after a mode change.
            cutTokensShort.Clear();
            
            // Graphics from an earlier call are destroyed first, so repeated SetGameMode calls do
            // not stack them.
            if (lockedHomeCellGraphics != null && lockedHomeCellGraphics.Length != 0) {
                foreach (var cell in lockedHomeCellGraphics) {
                    if (cell != null) {
                        Destroy(cell);
                    }
                }
            }

            if (arrowstripGraphics != null && arrowstripGraphics.Length != 0)
            {
                foreach (var cell in arrowstripGraphics)
                {
                    if (cell != null)
                    {
                        Destroy(cell);
                    }
                }
            }


            // Sized to all corners and filled by player ID minus one, so lookups by player ID work
            // whichever seats are active.
            lockedHomeCellGraphics = new GameObject[playerCorners.Length];
            arrowstripGraphics = new GameObject[playerCorners.Length];

            for (var i = 1; i <= this.activePlayerIds.Count; i++) {
                var startIndex = playerHomeStretchCells[this.activePlayerIds[i] - 1].start - 1;
                var endIndex = playerHomeStretchCells[this.activePlayerIds[i] - 1].end - 1;
                var startCell = cells[startIndex];
                var endCell = cells[endIndex];

                // The vector points from the last home-stretch cell to the first. Atan2 gives its
                // angle in radians, 57.29578 converts that to degrees, and subtracting 90 turns
                // the strip so its local up axis lies along the vector; for example, a vector
                // pointing left (180°) gives a z rotation of 90°.
                var vector = startCell.transform.position - endCell.transform.position;
 
                var angleDeg = Mathf.Atan2(vector.y, vector.x);
                var rot=Quaternion.Euler(0, 0, 57.29578f * angleDeg - 90);

                // With four players the graphic follows the loop entry (entry 1 uses graphic[0],
                // entry 4 uses graphic[3]). The two other branches are identical: they use
                // graphic[0] for the first entry and graphic[i] after that, so entry 2 uses
                // graphic[2].
                if (this.activePlayerIds.Count == 4) {
                    lockedHomeCellGraphics[this.activePlayerIds[i] - 1] = SpawnGenericVFX(graphic[i-1], startCell.transform.position, startCell.transform.localRotation, false);
                    arrowstripGraphics[this.activePlayerIds[i] - 1] = SpawnGenericVFX(arrowStrip, startCell.transform.position, rot, false);
                    
                }
                else if (this.activePlayerIds.Count == 3) {
                    if (i == 1) {
                        lockedHomeCellGraphics[this.activePlayerIds[i] - 1] = SpawnGenericVFX(graphic[i-1], startCell.transform.position, startCell.transform.localRotation, false);
                    }
                    else {
                        lockedHomeCellGraphics[this.activePlayerIds[i] - 1] = SpawnGenericVFX(graphic[i], startCell.transform.position, startCell.transform.localRotation, false);
                    }

                    arrowstripGraphics[this.activePlayerIds[i] - 1] = SpawnGenericVFX(arrowStrip, startCell.transform.position, rot, false);
                }
                else {
                    if (i == 1) {
                        lockedHomeCellGraphics[this.activePlayerIds[i] - 1] = SpawnGenericVFX(graphic[i-1], startCell.transform.position, startCell.transform.localRotation, false);
                    }
                    else {
                        lockedHomeCellGraphics[this.activePlayerIds[i] - 1] = SpawnGenericVFX(graphic[i], startCell.transform.position, startCell.transform.localRotation, false);
                    }
                    arrowstripGraphics[this.activePlayerIds[i] - 1] = SpawnGenericVFX(arrowStrip, startCell.transform.position, rot, false);
                }
            }
        }

        /// <summary>
        /// Destroys only the lock graphics and keeps the arrow strips. The array must already exist
        /// from an earlier ShowLockedHomeCells call.
        /// </summary>
        void RemoveLockedHomeCells() {
            for (var i = 0; i < lockedHomeCellGraphics.Length; i++) {
                if (lockedHomeCellGraphics[i] != null) {
                    Destroy(lockedHomeCellGraphics[i]);
                }
            }
        }

        /// <summary>
        /// Replaces the flag array with a fresh all-false one and switches every token of every
        /// corner to short mode; tokensByPlayer is looked up by player ID, which is the index plus
        /// one.
        /// </summary>
        void LockHomeStretchForAllPlayers() {
            isHomeStretchUnlockedForPlayer = new bool[playerCorners.Length];
            for (var playerIndex = 0; playerIndex < playerCorners.Length; playerIndex++) {
                var allTokens = tokensByPlayer[playerIndex + 1].ToArray();
                foreach (ExperienceEngineTokenShortLudo token in allTokens) {
                    token.SetMode(Modes.Short, lastNormalCell);
                }
                isHomeStretchUnlockedForPlayer[playerIndex] = false;
            }
        }

        /// <summary>
        /// Started by SendCutTokenToCorner when the sequencer reaches the queued entry. The path
        /// back to the corner and the current cell are read before the wait, so they reflect where
        /// the token was cut. The attacker's colour and first home-stretch cell aim the effects.
        /// After cutTokenVFXLength seconds the token walks back, and its end-of-movement handlers
        /// report the cut and call VfxDoneCallback for TopPriorityVFX.
        /// </summary>
        IEnumerator HandleCutToken(int playerNumber, int token, int otherPlayerNumber, int otherToken) {
            var playerId = GetPlayerID(playerNumber);
            var otherPlayerId = GetPlayerID(otherPlayerNumber);

            if (playerId == -1 || otherPlayerId == -1) {
                yield break;
            }

            if (!ValidTokenIndex(playerId, token) || !ValidTokenIndex(otherPlayerId, otherToken)) {
                yield break;
            }
            ExperienceEngineTokenShortLudo thisToken = (ExperienceEngineTokenShortLudo) tokensByPlayer[playerId][token];
            if (LPUnidux.LPStore.State.Mode.CurrentMode == ModesState.Modes.TREASURE) {
                thisToken.ShowLeftGemCellVFX();
            }
           
            ExperienceEngineCell[] tokenPathCells = GetTokenPathCellsToCorner(playerId, thisToken);
            ExperienceEngineCell currentCell = this.GetCellFromRelativePos(playerId, thisToken.GetRelativePosition(), token);

            Color attackerColor = this.playerColors[otherPlayerId - 1];

            int firstHomeCellIndex = this.playerHomeStretchCells[otherPlayerId - 1].start - 1;
            ExperienceEngineCell firstHomeCell = this.cells[firstHomeCellIndex];

            HandleCutTokenVFX(thisToken.transform, attackerColor);

            // curMode 1 is Short (see SetGameMode). The first-cut sequence runs as its own
            // coroutine and is not waited on here.
            if (curMode == 1)
            {
                StartCoroutine(HandleFirstCutTokenVFX(thisToken.transform, attackerColor, firstHomeCell.transform, otherPlayerId - 1));
            }

            yield return new WaitForSeconds(cutTokenVFXLength);

            // A victim whose player's stretch is unlocked gets home access back, unless its
            // current position is 36.
            if (isHomeStretchUnlockedForPlayer[playerId - 1] && thisToken.GetCurrentPosition() != 36) {

                thisToken.SetCanTokenGoToHome(true);
            }
            thisToken.EmitTrail(0);
            thisToken.MoveToCorner(tokenPathCells, 0);
            // The destination is null because the corner is not a board cell;
            // GetCellFromRelativePos also returns null for index 0.
            HandleMultiTokenInCell(thisToken, currentCell, null);

            thisToken.EndOfMovementEvent += (cell) => {
                DidCutTokenCallback(playerNumber, token, otherPlayerNumber, otherToken);
            };
            thisToken.EndOfMovementEvent += (cell) => {
                vfxSequencer.VfxDoneCallback(TopPriorityVFX);
            };
        }

        /// <summary>
        /// Runs once per attacker colour, keyed by the colour's string form, until
        /// ShowLockedHomeCells clears cutTokensShort. playerId here is a 0-based index, since
        /// HandleCutToken passes the attacker's ID minus one. The shared prefab is tinted and aimed
        /// at the attacker's first home-stretch cell, all strips go idle, and the effect spawns at
        /// the cut token. At 0.65 s the lock animates, at 1.15 s the attacker's strip appears, at
        /// 1.9 s the lock is destroyed, and at 2.4 s all strips loop.
        /// </summary>
        protected IEnumerator HandleFirstCutTokenVFX(Transform targetTransform, Color attackerColor, Transform transform, int playerId) {
            if (!cutTokensShort.ContainsKey(attackerColor.ToString())) {
                // The colour and target are set on firstCutVFXShort itself before it is handed to
                // SpawnGenericVFX.
                var cutTokenVFXColorizerQuick = firstCutVFXShort.GetComponent<VFXColorizer>();
                if (cutTokenVFXColorizerQuick != null) {
                    cutTokenVFXColorizerQuick.SetColor(attackerColor);
                }

                VFXQuickFirstCut script = firstCutVFXShort.GetComponent<VFXQuickFirstCut>();
                script.SetTarget(transform);

                foreach (GameObject cell in arrowstripGraphics) {
                    if (cell != null) {
                        cell.GetComponent<Animator>().SetBool("GoToIdle", true);
                        cell.GetComponent<Animator>().SetBool("GoToLoop", false);
                    }
                }

                GameObject activeFirstCutVFXQuick = SpawnGenericVFX(firstCutVFXShort, targetTransform.position, Quaternion.identity, false);
                yield return new WaitForSeconds(0.65f);
                lockedHomeCellGraphics[playerId].GetComponent<Animator>().enabled = true;
                yield return new WaitForSeconds(0.5f);
                arrowstripGraphics[playerId].SetActive(true);
                yield return new WaitForSeconds(0.75f);

                Destroy(lockedHomeCellGraphics[playerId]);

                yield return new WaitForSeconds(0.5f);


                foreach (GameObject cell in arrowstripGraphics) {
                    if (cell != null) {
                        cell.GetComponent<Animator>().SetBool("GoToLoop", true);
                        cell.GetComponent<Animator>().SetBool("GoToIdle", false);
                    }
                }

                // The colour is recorded only after the whole 2.4 s sequence has run.
                cutTokensShort[attackerColor.ToString()] = 1;
            }

        }
        /// <summary>
        /// Builds one cell per step. Each position cur + i passes through the token's
        /// GetFinalTargetPos and is then mapped with home access only if the player's stretch is
        /// unlocked and the token may go home. For example, steps 3 from position 10 maps the
        /// adjusted positions for 11, 12 and 13; steps 0 gives an empty array.
        /// </summary>
        protected override ExperienceEngineCell[] GetTokenPathCells(int playerId, ExperienceEngineToken token, int steps) {
            ExperienceEngineTokenShortLudo thisToken = (ExperienceEngineTokenShortLudo)token;
            int curTokenPos = thisToken.GetRelativePosition();
            var path = new List<int>();
            for (var i = 1; i <= steps; i++) {
                var finalPos = thisToken.GetFinalTargetPos(curTokenPos + i);
                var nextIndex = this.GetCellIndexFromRelativeTokenPos(
                    playerId,
                    finalPos,
                    this.isHomeStretchUnlockedForPlayer[playerId - 1] && thisToken.GetCanTokenGoToHome()
                );
                path.Add(nextIndex);
            }
            return this.GetCellsFromIndexes(path.ToArray());
        }

        /// <summary>
        /// Walks backward from one below the current position down to 1 using the player-level lock
        /// flag; from position 5 it yields the cells for 4, 3, 2 and 1. Position 0 maps to no cell
        /// and is left out, so a token at 1 or 0 gets an empty path.
        /// </summary>
        ExperienceEngineCell[] GetTokenPathCellsToCorner(int playerId, ExperienceEngineTokenShortLudo token) {
            int curTokenPos = token.GetRelativePosition();
            var path = new List<int>();
            for (var i = curTokenPos - 1; i > 0; i--) {
                var nextIndex = this.GetCellIndexFromRelativeTokenPos(
                    playerId, i);

                path.Add(nextIndex);
            }
            return this.GetCellsFromIndexes(path.ToArray());
        }
        /// <summary>
        /// Wraps the Short mapping: when home access is off and the result equals the first cell of
        /// the stretch, the player's start cell is returned instead, which keeps the token on the
        /// ring.
        /// </summary>
        int GetCellIndexFromRelativeTokenPos(int playerId, int relativePos, bool isHomeStretchUnlocked) {
            var result = GetCellIndexFromRelativeTokenPosShort(playerId, relativePos, isHomeStretchUnlocked);

            if (!isHomeStretchUnlocked) {
                var playerIndex = playerId - 1;
                if (result == playerHomeStretchCells[playerIndex].start)
                    result = playerStartCells[playerIndex];
            }
            return result;
        }

        /// <summary>
        /// Returns a 1-based cell number, or 0 for position 0, which GetCellFromRelativePos treats
        /// as no cell. A locked token at lastNormalCell goes to the cell before its start cell, and
        /// a result of 0 becomes lastNormalCell. Otherwise, positions at or above
        /// relativeHomeStretchStart map into the stretch; lower ones are offset by the start cell
        /// and wrapped. With relativeHomeStretchStart 36 and start cell 10: 20 gives 29, 30 gives
        /// 39 and wraps to 3, and 38 gives the stretch start plus 2.
        /// </summary>
        int GetCellIndexFromRelativeTokenPosShort(int playerId, int relativePos, bool isHomeStretchUnlocked) {
            var playerIndex = playerId - 1;

            if (relativePos == 0) {
                return 0;
            }
            // if home stretch is locked AND  we reach the special lock cell, we should reset our path to the player's origin cell
            if (!isHomeStretchUnlocked && relativePos == lastNormalCell) {
                var destCell = playerStartCells[playerIndex] - 1;
                if(destCell==0)
                    destCell = lastNormalCell;
                return destCell;
            } else {
                var startAbsoluteCell = playerStartCells[playerIndex];
                int absOutput;
                // we need to know if we are looking for a home stretch position or a regular board cell
                // if we are in home stretch
                if (relativePos >= relativeHomeStretchStart) {
                    var homeStretchCounter = relativePos - relativeHomeStretchStart;
                    absOutput = playerHomeStretchCells[playerIndex].start + homeStretchCounter;
                } else {
                    absOutput = relativePos + (startAbsoluteCell - 1);
                    if (absOutput > relativeHomeStretchStart) {
                        absOutput -= relativeHomeStretchStart;
                    }
                }
                return absOutput;
            }
        }

        /// <summary>
        /// Same mapping as GetCellIndexFromRelativeTokenPosShort, but the lock test uses only the
        /// player's flag, ignores the token's own home access and has no start-cell redirect;
        /// GetTokenPathCellsToCorner uses this version.
        /// </summary>
        protected override int GetCellIndexFromRelativeTokenPos(int playerId, int relativePos) {
            var playerIndex = playerId - 1;
            if (relativePos == 0) {
                return 0;
            }
            // if home stretch is locked AND  we reach the special lock cell, we should reset our path to the player's origin cell
            if (!isHomeStretchUnlockedForPlayer[playerIndex] && relativePos == lastNormalCell) {
                var destCell = playerStartCells[playerIndex] - 1;
                if(destCell==0)
                    destCell = lastNormalCell;
                return destCell;
            } else {
                var startAbsoluteCell = playerStartCells[playerIndex];
                int absOutput;
                // we need to know if we are looking for a home stretch position or a regular board cell
                // if we are in home stretch
                if (relativePos >= relativeHomeStretchStart) {
                    var homeStretchCounter = relativePos - relativeHomeStretchStart;
                    absOutput = playerHomeStretchCells[playerIndex].start + homeStretchCounter;
                } else {
                    absOutput = relativePos + (startAbsoluteCell - 1);
                    if (absOutput > relativeHomeStretchStart) {
                        absOutput -= relativeHomeStretchStart;
                    }
                }
                return absOutput;
            }
        }

        /// <summary>
        /// Side effect: the lookup may set the token's go-home flag before mapping. The cell comes
        /// from cells[index - 1] because the mapped indexes are 1-based.
        /// </summary>
        protected override ExperienceEngineCell GetCellFromRelativePos(int playerId, int tokenRelativePosition, int token) {
            //token is in home
            if (tokenRelativePosition == 39) {
                return null;
            }
            ExperienceEngineTokenShortLudo thisToken = (ExperienceEngineTokenShortLudo) tokensByPlayer[playerId][token];

            if (isHomeStretchUnlockedForPlayer[playerId - 1] && thisToken.GetCurrentPosition() != 36) {

                thisToken.SetCanTokenGoToHome(true);
            }

            int index = this.GetCellIndexFromRelativeTokenPos(
                playerId,
                tokenRelativePosition,
                this.isHomeStretchUnlockedForPlayer[playerId - 1] && thisToken.GetCanTokenGoToHome()
            );

            //token is in start cell
            if (index == 0) {
                return null;
            }
            var cell = this.cells[index - 1];
            return cell;
        }

        /// <summary>
        /// Reports the move 3.3 s after the home movement ends.
        /// </summary>
        IEnumerator ReachHomeCallback(int playerNumber, int token, int steps) {
            yield return new WaitForSeconds(3.3f);
            this.DidMoveTokenCallback(playerNumber, token, steps);
        }
        // EE Controller Events

        public override void MoveTokenImmediate(int playerNumber, int token, int steps) {
            // Places the token without a path: the current and destination cells are looked up,
            // cell occupancy is updated and the token is set directly on the destination. The
            // stored position is curPos + steps, not the adjusted finalPos. A null destination
            // with steps 39 goes to MoveTokenToHome with steps 1.
            var playerId = this.GetPlayerID(playerNumber);
            if (playerId == -1) {
                return;
            }
            if (!this.ValidTokenIndex(playerId, token)) {
                return;
            }

            ExperienceEngineTokenShortLudo thisToken = (ExperienceEngineTokenShortLudo) tokensByPlayer[playerId][token];

            if (isHomeStretchUnlockedForPlayer[playerId - 1] && steps != 36) {

                thisToken.SetCanTokenGoToHome(true);
            }
            int curPos = thisToken.GetRelativePosition();

            int finalPos = thisToken.GetFinalTargetPos(curPos + steps);
            var currentCell = this.GetCellFromRelativePos(playerId, curPos, token);
            ExperienceEngineCell destCell = this.GetCellFromRelativePos(playerId, finalPos, token);

            this.HandleMultiTokenInCell(thisToken, currentCell, destCell);
            if (destCell != null) {
                thisToken.MoveToCell(destCell, true, curPos + steps);
            }

            if (destCell == null && steps == 39) {
                MoveTokenToHome(playerNumber, token, 1);
            }
        }

        //teleport token to the last home cell

        public void MoveTokenToHome(int playerNumber, int token, int steps) {
            // The path has steps - 1 cells, so steps 1 hands MoveToHome no intermediate cells.
            // When movement ends, ReachHomeCallback delays the move report and the player's emoji
            // is set to happy.
            var playerId = this.GetPlayerID(playerNumber);
            if (playerId == -1) {
                return;
            }
            if (!this.ValidTokenIndex(playerId, token)) {
                return;
            }

            var updatedSteps = steps - 1;

            ExperienceEngineTokenShortLudo thisToken = (ExperienceEngineTokenShortLudo) tokensByPlayer[playerId][token];
            ExperienceEngineCell[] tokenPathCells = this.GetTokenPathCells(playerId, thisToken, updatedSteps);
            ExperienceEngineCell currentCell = this.GetCellFromRelativePos(playerId, thisToken.GetRelativePosition(), token);

            thisToken.MoveToHome(tokenPathCells, 39);
            HandleMultiTokenInCell(thisToken, currentCell, null);

            thisToken.EndOfMovementEvent += (cell) => {
                StartCoroutine(ReachHomeCallback(playerNumber, token, steps));
                SetPlayerEmoji(playerNumber, EmojiState.Happy);
            };
        }

        /// <summary>
        /// Defers the cut until the sequencer runs this TopPriorityVFX entry; HandleCutToken
        /// releases it after the token has walked back.
        /// </summary>
        public void SendCutTokenToCorner(int playerNumber, int token, int otherPlayerNumber, int otherToken) {
            vfxSequencer.QueueVFXWithCallback(TopPriorityVFX, () => {
                StartCoroutine(HandleCutToken(playerNumber, token, otherPlayerNumber, otherToken));
            });
        }

        /// <summary>
        /// curMode is set before anything else, so later cuts see the new mode. On resume, tokens
        /// are reset but not unlocked again. Lock graphics are shown only when the entry has a
        /// lockedHomeCell array; otherwise the existing ones are removed.
        /// </summary>
        public void SetGameMode(Modes mode, bool isResumeGame = false) {
            if (mode == Modes.Normal)
            {
                curMode = System.Convert.ToInt32(Modes.Normal);
            }
            else
            {
                curMode = System.Convert.ToInt32(Modes.Short);
            }

            for (var i = 0; i < modesProperties.Length; i++) {
                var modeProperties = modesProperties[i];
                if (modeProperties.mode == mode) {
                    this.ResetTokens(false);
                    this.ResetCells();
                    if (modeProperties.unlockTokensAtStart && !isResumeGame) {
                        this.UnlockTokensAtStart(modeProperties.numOfTokensToUnlock);
                    }
                    this.SetBackgroundImage(modeProperties.background);
                    if (modeProperties.lockHomeStretchAtStart) {
                        this.LockHomeStretchForAllPlayers();
                        if (modeProperties.lockedHomeCell != null) {
                            this.ShowLockedHomeCells(modeProperties.lockedHomeCell, modeProperties.arrowStrip);
                        }
                        else {
                            this.RemoveLockedHomeCells();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With isResume 1 it sets up the state the first-cut sequence ends in: the lock graphic is
        /// gone and the player's arrow strip is active and looping. Then every token is unlocked
        /// and the player's flag is set; tokens' go-home flags are left unchanged.
        /// </summary>
        public void UnlockHomeStretchImmediately(int playerNumber, int isResume) {
            var playerId = this.GetPlayerID(playerNumber);
            if (playerId == -1) {
                return;
            }

            if (isResume == 1) {
                Destroy(lockedHomeCellGraphics[playerId-1]);
                arrowstripGraphics[playerId-1].SetActive(true);
                arrowstripGraphics[playerId-1].GetComponent<Animator>().SetBool("GoToIdle",false);
                arrowstripGraphics[playerId-1].GetComponent<Animator>().SetBool("GoToLoop",true);
            }

            var allTokens = tokensByPlayer[playerId].ToArray();
            foreach (ExperienceEngineTokenShortLudo thisToken in allTokens) {
                thisToken.UnlockHomeStretch();
            }

            isHomeStretchUnlockedForPlayer[playerId - 1] = true;
        }
        /// <summary>
        /// Unlocks every token of the player and grants home access to those at position 35 or
        /// below; tokens further along keep their current go-home flag.
        /// </summary>
        public void UnlockHomeStretch(int playerNumber) {
            var playerId = this.GetPlayerID(playerNumber);
            if (playerId == -1) {
                return;
            }

            var allTokens = tokensByPlayer[playerId].ToArray();
            foreach (ExperienceEngineTokenShortLudo thisToken in allTokens) {
                thisToken.UnlockHomeStretch();
                if(thisToken.GetCurrentPosition()<=35)
                    thisToken.SetCanTokenGoToHome(true);
            }
            isHomeStretchUnlockedForPlayer[playerId - 1] = true;
        }
    }
}
