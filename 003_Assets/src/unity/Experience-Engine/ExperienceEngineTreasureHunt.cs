/*
 * Adds a treasure-hunt layer to the classic board: chest and gem cells swapped in by prefab,
 * per-player gem counters and a chest picker. InitEmptyGameBoard restores cells from the previous
 * layout, places chests and then gems, and respawns the reward-flight effect before the base board
 * setup. A chest pick runs in steps: TokenEnteredChestZone records the token, RequestToPickChest
 * opens the picker for a local player through the VFX sequencer at ThirdPriorityVFX, and
 * ShowChestResult shows the outcome and fires DidShowChestResult. ShowChestResult takes separate
 * paths for local play, local autoplay and remote players. The game summary is queued last on the
 * sequencer.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace EE {
    public class ExperienceEngineTreasureHunt : ExperienceEngineClassic {
        public GameObject normalCell;
        public GameObject safeCell;
        public GameObject chestCell;
        public GameObject gemCell;
        public GameObject gemCellVFX;
        public GameObject showChestResultVFX;
        public GameObject A2BVfxPrefab;
        public float chestResultVFXLength = 0.2f;
        public Sprite rewardIcon;

        /// <summary>
        /// Sequencer slot for the chest picker. It is released by the picker's EndOfResultEvent or,
        /// in autoplay, directly in ShowChestResult.
        /// </summary>
        protected const int ThirdPriorityVFX = 6;
        const int LastVFXPriority = 9;

        /// <summary>
        /// 0-based indexes of cells that currently hold a chest or gem prefab. ResetCells uses them
        /// to restore cells, and ReplaceCellsWithPrefab uses them to skip repeats.
        /// </summary>
        System.Collections.Generic.List<int> replacedCellsIndexes = new System.Collections.Generic.List<int>();

        /// <summary>
        /// Sorted by GetPlayer() in InitPlayerGemCounters and indexed by player ID minus one.
        /// </summary>
        ExperienceEnginePlayerGemsCounter[] playerGemsCounterUIs;
        ExperienceEngineChestPicker chestPicker;
        /// <summary>
        /// Set by TokenEnteredChestZone. ShowChestResult does nothing while it is null, and only
        /// the remote-player path clears it.
        /// </summary>
        ExperienceEngineToken currentChestPickToken;
        GameObject a2bVfx;

        public PlayerNumberCallback DidRequestToPickChest;
        public PlayerNumberCallback DidShowChestResult;

        /// <summary>
        /// The scene lookups run before base.Start, and a chest picker must exist in the scene
        /// because InitChestPicker calls Hide on the result.
        /// </summary>
        protected override void Start() {
            InitPlayerGemCounters();
            InitChestPicker();
            base.Start();
            AssertData();
        }

        void InitPlayerGemCounters() {
            var playerGemUIs = UnityEngine.Object.FindObjectsOfType<ExperienceEnginePlayerGemsCounter>();
            this.playerGemsCounterUIs = playerGemUIs.OrderBy(playerGemUI => playerGemUI.GetPlayer()).ToArray();
        }

        void InitChestPicker() {
            chestPicker = UnityEngine.Object.FindObjectOfType<ExperienceEngineChestPicker>();
            chestPicker.Hide();
        }

        protected override void AssertData() {
            base.AssertData();
        }

        /// <summary>
        /// A click raises DidRequestToPickChest, and the end of the result calls VfxDoneCallback
        /// for the ThirdPriorityVFX slot queued in RequestToPickChest.
        /// </summary>
        void HandleChestPicker(int playerNumber) {
            var playerId = GetPlayerID(playerNumber);
            if (playerId == -1) {
                return;
            }
            chestPicker.ShowForPlayer(playerId, this.isHotSeat);
            chestPicker.ClickedChestEvent += () => {
                DidRequestToPickChestCallback(playerNumber);
            };
            chestPicker.EndOfResultEvent += () => {
                vfxSequencer.VfxDoneCallback(ThirdPriorityVFX);
            };
        }

        /// <summary>
        /// Restores every previously replaced cell that the new layout does not reuse. A cell whose
        /// 1-based number equals a player's start cell gets the safe prefab with that player's
        /// index; others get the normal prefab with index 0. For example, with replaced cells {5,
        /// 12} and new chests {12}, cell 5 is restored and 12 is left alone; once the list is
        /// cleared, ReplaceCellsWithPrefab replaces 12 again.
        /// </summary>
        void ResetCells (int[] chestPositions, int[] gemPositions) {
            foreach (int index in replacedCellsIndexes) {
                if (!chestPositions.Contains(index) && !gemPositions.Contains(index)) {
                    bool isSafeCell = false;
                    var safeCellIndex = 0;
                    for (var playerIndex = 0; playerIndex < playerStartCells.Length; playerIndex++) {

                        var playerSafeCell = index + 1;
                        if (playerSafeCell == playerStartCells[playerIndex]) {
                            safeCellIndex = playerIndex;
                            isSafeCell = true;
                            break;
                        }
                    }
                    var defaultCell = isSafeCell ? safeCell : normalCell;
                    ReplaceColoredCell(cells[index], defaultCell, safeCellIndex);
                }
            }

            replacedCellsIndexes.Clear();
        }

        /// <summary>
        /// Duplicates are removed, and cells already replaced during this setup are skipped, so a
        /// position listed as both chest and gem keeps the chest because chests are placed first.
        /// An index at or beyond cells.Length logs an error naming its position in the deduplicated
        /// array and stops, so the remaining indexes are not replaced.
        /// </summary>
        void ReplaceCellsWithPrefab(int[] indexes, GameObject replacementPrefab, string arrayName) {
            var uniqueIndexes = indexes.Distinct().ToArray();
            for (var index = 0; index < uniqueIndexes.Length; index++) {
                var cellIndex = uniqueIndexes[index];
                if (replacedCellsIndexes.Contains(cellIndex))
                    continue; //don't replace cells that already been replaced
                if (cellIndex >= cells.Length) {
                    var error = string.Format("{0} :: InitEmptyGameBoard :: {1}'s element #{2} is higher than the number of cells in the scene.", "[ERROR] [EE] :: ", arrayName, index.ToString());
                    Debug.LogError(error);
                    return;
                }

                ReplaceCell(cells[cellIndex], replacementPrefab);
                replacedCellsIndexes.Add(cellIndex);
            }
        }

        /// <summary>
        /// The animator receives result as its "result" integer, and VFXMoveToTarget is aimed at
        /// moveToVfxTarget; either component may be missing.
        /// </summary>
        void SpawnChestResultVFX (GameObject vfx, Vector3 position, Transform moveToVfxTarget, int result) {
            var activeChestResultVFX = SpawnGenericVFX(vfx, position, Quaternion.identity, false);
            var resultVfxAnimator = activeChestResultVFX.GetComponent<Animator>();
            var moveToTarget = activeChestResultVFX.GetComponent<VFXMoveToTarget>();

            if (resultVfxAnimator != null) {
                resultVfxAnimator.SetInteger("result", result);
            }

            if (moveToTarget != null) {
                moveToTarget.SetTarget(moveToVfxTarget);
            }
        }

        IEnumerator DelayShowChestResultCallback(int playerNumber, float delay) {
            yield return new WaitForSeconds(delay);
            DidShowChestResultCallback(playerNumber);
        }

        /// <summary>
        /// Running InitChestPicker again finds the picker and hides it.
        /// </summary>
        IEnumerator DisablePickchestResultInAutoplay(float delay)
        {
            yield return new WaitForSeconds(delay);
            InitChestPicker();
        }

        protected void DidRequestToPickChestCallback(int playerNumber) {
            if (DidRequestToPickChest != null) {
                DidRequestToPickChest(playerNumber);
            }
        }
        protected void DidShowChestResultCallback(int playerNumber) {
            if (DidShowChestResult != null) {
                DidShowChestResult(playerNumber);
            }
        }
        /// <summary>
        /// ResetCells needs the new positions to know which old cells to keep, and it clears the
        /// replaced list before both placement calls; InitCells runs after the swaps. The old A2B
        /// effect is destroyed before a new one is spawned, so TokenEnteredGemZone drives a single
        /// instance.
        /// </summary>
        public void InitEmptyGameBoard(int orientation, int[] chestPositions, int[] gemPositions, bool isHotSeatMode) {
            ResetCells(chestPositions, gemPositions);
            ReplaceCellsWithPrefab(chestPositions, chestCell, "chestPositions");
            ReplaceCellsWithPrefab(gemPositions, gemCell, "gemPositions");
            InitCells();

            foreach (var playerGemCounter in playerGemsCounterUIs) {
                playerGemCounter.SetHotSeatMode(isHotSeatMode);
            }
            if (a2bVfx != null) {
                Destroy(a2bVfx);
            }
            this.a2bVfx = SpawnGenericVFX(A2BVfxPrefab, Vector3.zero, Quaternion.identity, false);
            this.InitEmptyGameBoard(orientation, isHotSeatMode);
        }

        /// <summary>
        /// Starts the reward flight from the token to the player's gem counter with rewardIcon.
        /// a2bVfx must already have been spawned by InitEmptyGameBoard.
        /// </summary>
        public void TokenEnteredGemZone(int playerNumber, int token) {
            var playerId = GetPlayerID(playerNumber);
            if (playerId == -1) {
                return;
            }
            if (!ValidTokenIndex(playerId, token)) {
                return;
            }

            tokensByPlayer[playerId][token].ShowInGemCellVFX();
            var tokenInGem = tokensByPlayer[playerId][token];
            var gemCounter = playerGemsCounterUIs[playerId - 1];
            VFXA2B script = a2bVfx.GetComponent<VFXA2B>();
            script.Initialize(tokenInGem.transform.position, gemCounter.transform.position, rewardIcon, 10, 1f, -1f);
        }

        public void TokenLeftGemZone(int playerNumber, int token) {
            var playerId = GetPlayerID(playerNumber);
            if (playerId == -1) {
                return;
            }
            if (!ValidTokenIndex(playerId, token)) {
                return;
            }

            tokensByPlayer[playerId][token].ShowLeftGemCellVFX();
        }

        public void TokenEnteredChestZone(int playerNumber, int token) {
            var playerId = GetPlayerID(playerNumber);
            if (playerId == -1) {
                return;
            }
            if (!ValidTokenIndex(playerId, token)) {
                return;
            }

            var tokenInChest = tokensByPlayer[playerId][token];
            currentChestPickToken = tokenInChest;
        }

        public void UpdatePlayerGems(int playerNumber, int gems) {
            var playerId = GetPlayerID(playerNumber);
            if (playerId == -1) {
                return;
            }
            var playerGems = playerGemsCounterUIs[playerId - 1];
            playerGems.UpdateGems(gems);
        }

        public void ResetToNormalDice() {

        }

        /// <summary>
        /// A local player goes through the sequencer and the picker UI; for a remote player the
        /// request is reported at once.
        /// </summary>
        public void RequestToPickChest(int playerNumber) {
            if (this.IsLocalPlayer(playerNumber)) {
                vfxSequencer.QueueVFXWithCallback(ThirdPriorityVFX, (() => {
                    HandleChestPicker(playerNumber);
                }));
            } else {
                DidRequestToPickChestCallback(playerNumber);
            }
        }

        /// <summary>
        /// For a local player without autoplay, the report waits for the picker's EndOfResultEvent,
        /// which also releases the slot through HandleChestPicker's handler. In local autoplay, the
        /// report comes after chestResultVFXLength, the picker is hidden after twice that, and the
        /// slot is released at once; with the default 0.2, that is 0.2 s and 0.4 s. For a remote
        /// player, the result effect spawns at the chest token and flies to that player's gem
        /// counter, the report follows after chestResultVFXLength, and the token is cleared.
        /// </summary>
        public void ShowChestResult(int playerNumber, int result) {
            var playerId = GetPlayerID(playerNumber);
            if (playerId == -1) {
                return;
            }

            if (currentChestPickToken == null) {
                return;
            }
                
            if (this.IsLocalPlayer(playerNumber) && !LPUnidux.LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn) {
                chestPicker.ShowResult(result);
                chestPicker.EndOfResultEvent += () => {
                    DidShowChestResultCallback(playerNumber);
                };
            } else if (IsLocalPlayer(playerNumber) && LPUnidux.LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn) {
                chestPicker.ShowResult(result);
                StartCoroutine(DelayShowChestResultCallback(playerNumber, chestResultVFXLength));
                StartCoroutine(DisablePickchestResultInAutoplay(chestResultVFXLength*2));
                vfxSequencer.VfxDoneCallback(ThirdPriorityVFX);
            } else {
                var playerGemCounter = playerGemsCounterUIs[playerId - 1];
                SpawnChestResultVFX(showChestResultVFX, currentChestPickToken.transform.position, playerGemCounter.transform, result);
                StartCoroutine(DelayShowChestResultCallback(playerNumber, chestResultVFXLength));
                currentChestPickToken = null;
            }
            
        }

        void HandleGameSummaryVFX(int winnerPlayerNumber) {
            base.ShowGameSummary(winnerPlayerNumber, () => { });
        }

        /// <summary>
        /// endCallback is tied to the end of the whole VFX sequence rather than to the base
        /// summary, which receives an empty callback. The summary itself is queued at
        /// LastVFXPriority with 2f.
        /// </summary>
        public override void ShowGameSummary(int winnerPlayerNumber, Action endCallback) {
            vfxSequencer.EndOfVFXSequence += () => {
                endCallback();
            };
            vfxSequencer.QueueVFX(LastVFXPriority, 2f, () => {
                HandleGameSummaryVFX(winnerPlayerNumber);
            });
        }
    }
}
