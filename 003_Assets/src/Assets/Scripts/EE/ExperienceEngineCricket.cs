/*
 * Drives the cricket board's visual layer: it turns game events such as cut tokens, run outs, all
 * outs, free hits, score milestones, over changes and ties into timed effects, and reports back
 * through public callbacks once each effect has played. Most public methods do not animate right
 * away but queue a closure on the inherited vfxSequencer with a priority constant and a duration,
 * and the closure later starts a coroutine that hides, resets or recolours tokens. Setup in Start
 * locates the turn counter, score, score history and free hit mini game objects in the scene, and
 * InitEmptyGameBoard must then run before each game to rebuild special cells and clear effects
 * left from the previous one. Shared state includes the replaced cell list, the spawned
 * removed-token and corner effects, the per-player milestone flags, the current free hit token and
 * the winner and player profile lists set from outside.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Zenject;

namespace EE {
public class ExperienceEngineCricket : ExperienceEngine {

// ----------- Experience Engine Variables

	[Inject]
	RLocalizationManager _LocalizationManager;
	readonly string[] OverRankingTexts = new string[] {"1st", "2nd", "3rd", "4th"};

	/// <summary>
	/// Highest cell index on the track; GetCellIndexFromRelativeTokenPos wraps any larger index
	/// back into the range 1..lastCellIndex.
	/// </summary>
	public int lastCellIndex = 36;
	const float FreeHitMiniGameDelay = 1f;
	/// <summary>
	/// Priority values handed to vfxSequencer: cut and run out use TopPriorityVFX, all out
	/// SecondPriorityVFX, milestones ThirdPriorityVFX, the free hit mini game FourthPriorityVFX,
	/// over-up and tie FifthPriorityVFX, and the game summary LastVFXPriority.
	/// </summary>
	const int TopPriorityVFX = 4;
	const int SecondPriorityVFX = 5;
	const int ThirdPriorityVFX = 6;
	const int FourthPriorityVFX = 7;
	const int FifthPriorityVFX = 8;
	const int LastVFXPriority = 9;
	public Transform freeHitTimerTransform;
	public Transform freeHitTimerHotSeatTransform;
	public bool[] freeHitUseHotSeatTransformForPlayer = new bool[4];
	public GameObject normalCell, safeCell, freehitCell, runoutCell;
	public GameObject removePlayerCornerVFX, freeHitResultVFX;
	public GameObject thrownTokenVFX, removedTokenVFX;
	public GameObject winnerPlayerCornerVFX, smallText, largeText, playerProfileVFX;
	public float smallTextVFXLength = 1.5f, largeTextVFXLength = 2.5f;
	public float cutTokenVFXLength = 0.1f, gameTieTokensVFXLength = 1f;
	public float runOutTokenVFXLength = 2.5f, removedPlayerCornerVFXLength = 2.5f;
	public float thrownTokenVFXLength = 1f, freeHitResultVFXLength = 0.2f, removedTokenVFXLength = 0.5f;
	/// <summary>
	/// When true, the thrown effect and the BOWLED or RUN OUT text play together; when false they
	/// play one after the other, which makes the coroutine take longer.
	/// </summary>
	public bool bowledAndThrownTokenAtTheSameTime = true, runOutAndThrownTokenAtTheSameTime = true;
	public string playerScore50Text = "HALF CENTURY!", playerScore100Text = "CENTURY!";
	public string bowledText = "BOWLED!", runOutText = "RUN OUT!";
	public string allOutText = "ALL OUT"; public Vector3 allOutOffsets = new Vector3(0, 0, -240);
    public string overUpText = "OVER UP";  public Vector3 overUpOffsets = new Vector3(0, 0, -240);
	public string openingBatsmenText = "OPENING BATSMEN";
	public string gameTieText = "TIE BREAKER"; public Vector3 gameTieOffsets = new Vector3(-30, 38, 0);
	public Vector3 openingBatsmenOffsets;

	public TextMeshPro ballsLeft;

	/// <summary>
	/// Cell indexes swapped for free hit or run out prefabs during the current game; ResetCells
	/// reads it at the next board init to restore those cells, then empties it.
	/// </summary>
	private List<int> replacedCellsIndexes = new List<int>();
	/// <summary>
	/// Removed-token effects kept so ResetTokenRemovedVFX can destroy them when a new board is
	/// initialised.
	/// </summary>
	private List<GameObject> tokenRemovedVFX = new List<GameObject>();
	private ExperienceEngineTurnCounter turnCounterUI;
	private ExperienceEnginePlayerScore[] playerScoreUIs;
	private ExperienceEnginePlayerScoreHistory[] playerScoreHistoryUIs;
	/// <summary>
	/// Per-player flags that stop the 50 and 100 run effects from being queued more than once;
	/// InitScoreVfxArray clears them for each new board.
	/// </summary>
	private bool[] shown50RunsVFX = new bool[4], shown100RunsVFX = new bool[4];
    private ExperienceEngineFreeHitMiniGame freeHitMiniGame;
	/// <summary>
	/// Token showing the free hit effect between TokenEnteredFreeHitZone and ShowSpinResult;
	/// ShowSpinResult does nothing while it is null and sets it back to null when done.
	/// </summary>
	private ExperienceEngineTokenCricket currentFreeHitToken;
	private GameObject freeHitMiniGameResultVFX;
	private Transform freeHitMiniGameResultPosition;
	/// <summary>
	/// Current ALL OUT banner; HandleAllOutVFX reuses it while it still exists so that several
	/// players going out together share one banner.
	/// </summary>
	private GameObject activeRemovedPlayerTextVFX;
	private float activeRemovedPlayerTextVfxInstanceTime;
	private GameObject winnerPlayerCornerVFXInstance;
	private List<PlayerProfile> _winnerSofar;
	private List<PlayerProfile> _allplayers;

	
	//list to track all GameCorner Vfx 
	private List<GameObject> AllGameCornerVfx;



	
// ----------- Experience Engine Callbacks
	
	public delegate void PlayerDiceRollCallback(int playerNumber, int result);

	public NoArgsCallback DidOpenBatsmen;
	public PlayerNumberAndTokenCallback DidRemoveRunOutToken;
	public PlayerDiceRollCallback DidRequestToFreeHitSpin;
	public PlayerNumberCallback DidSpinWheelForResult;
	public NoArgsCallback DidDisplayGameTieVFX;



// ----------- Unity Methods

    protected override void Start () {

		// Base setup runs first, since the steps below use state inherited from it.
		base.Start();

		InitTurnCounter();
		InitPlayerScores();
		// Needs an ExperienceEngineFreeHitMiniGame in the scene, because the object is hidden and
		// its result effect and position are read right away.
		InitFreeHitMiniGame();
		InitGameVfx();
		
		AssertData();
	}

	// Ensure that when Scene closed, we will always reset balls to 18
	void OnDisable()
	{
		// Values of 18 only update the counter, because ShowRemainingBalls queues the over-up
		// effect just for 12 and 6.
		ShowRemainingBalls(18);
	}




	

// ----------- Game Setup
	
    void InitTurnCounter () {
		turnCounterUI = GameObject.FindObjectOfType<ExperienceEngineTurnCounter>();
    }

	void InitGameVfx () {

		AllGameCornerVfx = new List<GameObject>();
	}
	
	void InitPlayerScores () {
		ExperienceEnginePlayerScore[] unsortedPlayerScores = FindObjectsOfType<ExperienceEnginePlayerScore>();
		ExperienceEnginePlayerScoreHistory[] unsortedPlayerScoreHistories = FindObjectsOfType<ExperienceEnginePlayerScoreHistory>();
		// Sorting by GetPlayer lets playerScoreUIs[playerId - 1] find a player's score when ids
		// run 1, 2, 3 and so on.
		playerScoreUIs = unsortedPlayerScores.OrderBy(playerScoreUI => playerScoreUI.GetPlayer()).ToArray();
		playerScoreHistoryUIs = unsortedPlayerScoreHistories.OrderBy(playerScoreHistoryUI => playerScoreHistoryUI.GetPlayer()).ToArray();
	}

	void InitFreeHitMiniGame () {
		freeHitMiniGame = FindObjectOfType<ExperienceEngineFreeHitMiniGame>();
        freeHitMiniGame.Hide();
		freeHitMiniGameResultVFX = freeHitMiniGame.GetFreeHitResultVFX();
		freeHitMiniGameResultPosition = freeHitMiniGame.GetFreeHitResultVfxPosition();
	}

	// Used to set 50 run ,100 resources to default value
	private void InitScoreVfxArray(){
		 // Sized for four players, matching the four-slot flag arrays.
		 for(int i =0; i< 4; i++){
		 	shown50RunsVFX[i] = false;
            shown100RunsVFX[i] = false;
		 }
	}




// ----------- Helper Methods
	
	protected override void AssertData () {
		base.AssertData();
		var lastCellAssert = 36.ToString();	
	}
	
	/// <summary>
	/// Opens each active player's first two tokens in turn, waiting for each token's own animation
	/// before starting the next, so the total time is the sum of every token's duration; with
	/// false, tokens are unlocked to their doorstep and placed in the safe zone instead of opening
	/// to the corner.
	/// </summary>
	IEnumerator PlayTokenOpeningAnimationForActivePlayers (bool isOpeningToCorner) {

		int activePlayersNum = activePlayerIds.Count;

		for (int playerIndex = 0; playerIndex < activePlayersNum; playerIndex++) {

			int playerId = GetPlayerID(playerIndex);
			for (int tokenIndex = 0; tokenIndex < 2; tokenIndex++) {

				ExperienceEngineTokenCricket token = (ExperienceEngineTokenCricket)tokensByPlayer[playerId][tokenIndex];

				// Only open tokens in corner or in cell
				float animDuration;
				if (isOpeningToCorner) {
					animDuration = token.GetOpenToCornerAnimDuration();
					token.OpenToCorner();
				} else {
					animDuration = token.GetOpenToCellAnimDuration();
					UnlockTokenToDoorstep(playerIndex, tokenIndex, false);
					TokenEnteredSafeZone(playerIndex, tokenIndex);
				}

				yield return new WaitForSeconds(animDuration);

			}

		}
	}

	IEnumerator HandleOpeningBatsmenVFX () {

		// Waits for the OPENING BATSMEN banner spawned by OpenBatsmen to finish before tokens
		// open, and only fires DidOpenBatsmen after every token animation is done.
		yield return new WaitForSeconds(largeTextVFXLength);
		yield return StartCoroutine(PlayTokenOpeningAnimationForActivePlayers(false));
		DidOpenBatsmenCallback();

	}
	
	/// <summary>
	/// Returns the picture transform of the player at this seat number, used as the anchor for
	/// small text effects.
	/// </summary>
	Transform GetPlayerUI (int playerNumber) {
		int playerId = GetPlayerID(playerNumber);
		Transform picture = playerUIs[playerId - 1].GetPlayerImageTransform();
		return picture;
	}

	void HandlePlayerScored50VFX (int playerNumber) {
		Transform picture = GetPlayerUI(playerNumber);
		GameObject half = SpawnGenericVFX(smallText, picture.position, picture.localRotation);
		half.GetComponent<VFXSmallText>().SetText(playerScore50Text);
	}

	void HandlePlayerScored100VFX (int playerNumber) {
		Transform picture = GetPlayerUI(playerNumber);
		GameObject century = SpawnGenericVFX(smallText, picture.position, picture.localRotation);
		century.GetComponent<VFXSmallText>().SetText(playerScore100Text);
	}

	/// <summary>
	/// Shows OVER UP with the winners-so-far profiles when 12 or 6 balls remain, and only once
	/// SetWinnnerPlayerInfo has provided a list; other counts spawn nothing.
	/// </summary>
	void HandleOverDoneVFX(int ballsRemaining){

		if(ballsRemaining == 12 && _winnerSofar != null) {
			GameObject OverdoneTextVFX = SpawnGenericVFX(largeText, largeText.transform.position, Quaternion.identity);
			VFXLargeText overdoneText = OverdoneTextVFX.GetComponent<VFXLargeText>();
			overdoneText.SetText(overUpText, overUpOffsets.x, overUpOffsets.y, overUpOffsets.z);

			GameObject OverdonePlayerProfileVFX = SpawnGenericVFX(playerProfileVFX, playerProfileVFX.transform.position, Quaternion.identity);
			VFXPlayerProfile playerProfileVfx =  OverdonePlayerProfileVFX.GetComponent<VFXPlayerProfile>();
			playerProfileVfx.SetProfile(_winnerSofar.ToArray(), _winnerSofar.Count(), true);
		}
		if(ballsRemaining == 6  && _winnerSofar != null) {
			GameObject OverdoneTextVFX = SpawnGenericVFX(largeText, largeText.transform.position, Quaternion.identity);
			VFXLargeText overdoneText = OverdoneTextVFX.GetComponent<VFXLargeText>();
			overdoneText.SetText(overUpText, overUpOffsets.x, overUpOffsets.y, overUpOffsets.z);

			GameObject OverdonePlayerProfileVFX = SpawnGenericVFX(playerProfileVFX, playerProfileVFX.transform.position, Quaternion.identity);
			VFXPlayerProfile playerProfileVfx =  OverdonePlayerProfileVFX.GetComponent<VFXPlayerProfile>();
			playerProfileVfx.SetProfile(_winnerSofar.ToArray(), _winnerSofar.Count(), true);
		}
	}

	/// <summary>
	/// Unknown seat numbers map to id -1 and are ignored.
	/// </summary>
	void HandleAllOutVFX (int playerNumber) {

		int playerId = GetPlayerID(playerNumber);
		if (playerId == -1) {
			return;
		}
		
		float delay = 0f;

		// Unity's overloaded null check also treats a destroyed instance as null, so a new banner
		// and profile are spawned once the previous banner is gone.
		if(activeRemovedPlayerTextVFX == null){
			activeRemovedPlayerTextVFX = SpawnGenericVFX(largeText, largeText.transform.position, Quaternion.identity);

			VFXLargeText allOutText = activeRemovedPlayerTextVFX.GetComponent<VFXLargeText>();
			allOutText.SetText(this.allOutText, allOutOffsets.x, allOutOffsets.y, allOutOffsets.z);

			// _allplayers is indexed by seat number, so SetAllAvailablePlayerinfo must have been
			// called with a list that covers this seat.
			PlayerProfile[] singlePlayer = {_allplayers[playerNumber]};

			GameObject playerProfileVfxInstance = SpawnGenericVFX(playerProfileVFX, playerProfileVFX.transform.position, Quaternion.identity);
			VFXPlayerProfile playerProfileVfx =  playerProfileVfxInstance.GetComponent<VFXPlayerProfile>();
			playerProfileVfx.SetProfile(singlePlayer, 1, false);

			activeRemovedPlayerTextVfxInstanceTime = Time.time;
			delay = largeTextVFXLength;
		} else {
			// Waits only for the rest of the banner already on screen; for example, with a length
			// of 2.5 and a banner spawned 1 second ago, the corner effect starts after 1.5
			// seconds.
			delay = largeTextVFXLength - (Time.time - activeRemovedPlayerTextVfxInstanceTime);
		}

		StartCoroutine(HandleAllOutCornerVFX(playerId, delay));

		// All of the player's tokens leave the board at once, even while the corner effect is
		// still waiting on its delay.
		foreach(ExperienceEngineToken token in tokensByPlayer[playerId]) {
			token.Hide();
			token.ResetToCorner();
		}
	}

	void HandleFreeHitMiniGame (int playerNumber) {
		int playerId = GetPlayerID(playerNumber);
		if (playerId == -1) {
			return;
		}

		// The mini game is shown only on the device of a local player; its end handler forwards
		// the result and releases the FourthPriorityVFX slot held by RequestToFreeHitSpin.
		if (IsLocalPlayer(playerNumber)) {
			freeHitMiniGame.ShowForPlayer(playerNumber, playerId, isHotSeat);
			freeHitMiniGame.EndOfMiniGameEvent += (playerNum, result) => { 
				DidRequestToFreeHitSpinCallback(playerNum, result); 
				vfxSequencer.VfxDoneCallback(FourthPriorityVFX);
			};
		}
	}

	void HandleGameSummaryVFX (int winnerPlayerNumber) {
		// Calls the base summary with an empty callback; the caller's end callback is instead run
		// by the EndOfVFXSequence handler added in ShowGameSummary.
		base.ShowGameSummary(winnerPlayerNumber, ()=>{});
	}

	void HandleGameTieVFX (List<int> tiedPlayerIds) {
		GameObject gameTieVfx = Spawn3DTextVFX (largeText, largeText.transform.position, Quaternion.identity);
		VFXLargeText gameTieText = gameTieVfx.GetComponent<VFXLargeText>();
		gameTieText.SetText(this.gameTieText, gameTieOffsets.x, gameTieOffsets.y, gameTieOffsets.z);
	
		// Sets the counter to 3 for the tie breaker and clears the board before the tied players'
		// tokens come back in StartTieBreaker.
		turnCounterUI.UpdateCounter(3);
		ResetBoard();
		
		StartCoroutine(StartTieBreaker(tiedPlayerIds));
	}

	/// <summary>
	/// Plays the bowled sequence for a cut token and then fires DidCutTokenCallback; with default
	/// lengths the simultaneous path takes 0.1 + max(1.5, 1.0) = 1.6 seconds and the sequential
	/// path 0.1 + 1.0 + 0.5 + 1.5 = 3.1 seconds.
	/// </summary>
	IEnumerator HandleCutTokenVFX (int playerNumber, int token, int otherPlayerNumber, int otherToken, ExperienceEngineToken thisToken, Transform playerUITransform, Color playerColor) {

		yield return new WaitForSeconds(cutTokenVFXLength);

		if (bowledAndThrownTokenAtTheSameTime) {
			// Waits for whichever of the text and thrown effects is longer, since both start
			// together.
			float longestVFX = smallTextVFXLength > thrownTokenVFXLength ? smallTextVFXLength : thrownTokenVFXLength;
			thisToken.Hide();
			SpawnThrownTokenVFX(thisToken.transform, playerColor);

			GameObject vfx = SpawnGenericVFX(smallText, playerUITransform.position, playerUITransform.localRotation);
			vfx.GetComponent<VFXSmallText>().SetText(bowledText);

			yield return new WaitForSeconds(longestVFX);
			// The token goes back to its corner only after the thrown effect, and the removed
			// effect is spawned at the corner position it now has.
			thisToken.ResetToCorner();
			SpawnRemovedTokenVFX(thisToken.transform, playerColor);
		
		} else {
		
			thisToken.Hide();
			SpawnThrownTokenVFX(thisToken.transform, playerColor);

			yield return new WaitForSeconds(thrownTokenVFXLength);
			thisToken.ResetToCorner();
			SpawnRemovedTokenVFX(thisToken.transform, playerColor);

			yield return new WaitForSeconds(removedTokenVFXLength);
			GameObject vfx = SpawnGenericVFX(smallText, playerUITransform.position, playerUITransform.localRotation);
			vfx.GetComponent<VFXSmallText>().SetText(bowledText);

			yield return new WaitForSeconds(smallTextVFXLength);
		}

		DidCutTokenCallback(playerNumber, token, otherPlayerNumber, otherToken);
	}

	/// <summary>
	/// Same flow as the cut sequence without the initial delay, ending with a sad emoji and
	/// DidRemoveRunOutToken; with default lengths it takes 1.5 seconds together or 1.0 + 0.5 + 1.5
	/// = 3.0 seconds in sequence.
	/// </summary>
	IEnumerator HandleRunOutTokenVFX (int playerNumber, int token, ExperienceEngineToken thisToken, Transform playerUITransform, Color playerColor) {

		if (runOutAndThrownTokenAtTheSameTime) {
			float longestVFX = smallTextVFXLength > thrownTokenVFXLength ? smallTextVFXLength : thrownTokenVFXLength;
			thisToken.Hide();
			SpawnThrownTokenVFX (thisToken.transform, playerColor);

			GameObject vfx = SpawnGenericVFX(smallText, playerUITransform.position, playerUITransform.localRotation);
			vfx.GetComponent<VFXSmallText>().SetText(runOutText);

			yield return new WaitForSeconds(longestVFX);
			thisToken.ResetToCorner();
			SpawnRemovedTokenVFX(thisToken.transform, playerColor);

		} else {
		
			thisToken.Hide();
			SpawnThrownTokenVFX(thisToken.transform, playerColor);

			yield return new WaitForSeconds(thrownTokenVFXLength);
			thisToken.ResetToCorner();
			SpawnRemovedTokenVFX(thisToken.transform, playerColor);

			yield return new WaitForSeconds(removedTokenVFXLength);
			GameObject vfx = SpawnGenericVFX(smallText, playerUITransform.position, playerUITransform.localRotation);
			vfx.GetComponent<VFXSmallText>().SetText(runOutText);
			yield return new WaitForSeconds(smallTextVFXLength);
		}

		SetPlayerEmoji(playerNumber, EmojiState.Sad);
		DidRemoveRunOutTokenCallback(playerNumber, token);
	}
	
	/// <summary>
	/// After the delay worked out in HandleAllOutVFX, spawns the corner removal effect and points
	/// it at the player's picture when a VFXMoveToTarget child exists; the instance is stored for
	/// removal at the next board init.
	/// </summary>
	IEnumerator HandleAllOutCornerVFX (int playerId, float delay) {
		yield return new WaitForSeconds(delay);

		GameObject vfx = SpawnGenericVFX(removePlayerCornerVFX, removePlayerCornerVFX.transform.position, Quaternion.identity);
		VFXMoveToTarget vfxMoveToTarget = vfx.GetComponentInChildren<VFXMoveToTarget>();
		if (vfxMoveToTarget != null) {
			Transform playerInfo = playerUIs[playerId - 1].GetPlayerImageTransform();
			vfxMoveToTarget.SetTarget(playerInfo);
		}
		
		AllGameCornerVfx.Add(vfx);

	}

	/// <summary>
	/// Brings back the first token of each tied player in list order, waiting for each tie breaker
	/// animation before the next, then fires DidDisplayGameTieVFX.
	/// </summary>
	IEnumerator StartTieBreaker (List<int> tiedPlayerIds) {
		yield return new WaitForSeconds(largeTextVFXLength);

		for (int i = 0; i < tiedPlayerIds.Count; i++) {

			int playerId = tiedPlayerIds[i];
			ExperienceEngineTokenCricket firstToken = (ExperienceEngineTokenCricket)tokensByPlayer[playerId][0];
			// Tied entries are player ids, so they are converted back to seat numbers for the
			// unlock and safe zone calls.
			int playerNumber = GetPlayerNumber(playerId);

			// Unlock first token
			UnlockTokenToDoorstep(playerNumber, 0, true);
			// Show first token on respective starting cell
			firstToken.Unhide();
			TokenEnteredSafeZone(playerNumber, 0);
			// Play tie breaker animations
			firstToken.TieBreakerUnlock();
			yield return new WaitForSeconds(firstToken.GetTieBreakerAnimDuration());
		}

		DidDisplayGameTieVFXCallback();
	}

	/// <summary>
	/// Wraps indexes beyond the last cell back onto the track; with lastCellIndex 36, a base result
	/// of 40 gives 40 % 36 = 4, 72 gives 0 and is mapped to 36, and 36 itself is kept because only
	/// larger values wrap.
	/// </summary>
	protected override int GetCellIndexFromRelativeTokenPos (int playerId, int relativePos) {
		int cellIndex = base.GetCellIndexFromRelativeTokenPos(playerId, relativePos);
		if (cellIndex > lastCellIndex) {
			cellIndex = (cellIndex % lastCellIndex);
			if (cellIndex == 0) {
				cellIndex = lastCellIndex;
			}
		}
		return cellIndex;
	}

	void ReplaceCellsWithPrefab (int[] indexes, GameObject replacementPrefab, string arrayName) {
	
		// Duplicate indexes are dropped first; indexes already replaced this round are skipped
		// too, so an index in both the free hit and run out lists keeps the free hit prefab
		// because that list is processed first.
		int[] nonDuplicatedIndexes = indexes.Distinct().ToArray();
		for (int i = 0; i < nonDuplicatedIndexes.Length; i++) {
			
			int cellIndex = nonDuplicatedIndexes[i];
			if (replacedCellsIndexes.Contains(cellIndex)) {
				continue;
			}

			// An out of range index stops the whole loop, so indexes after it are not replaced;
			// the logged number is the position in the deduplicated array.
			if (cellIndex >= cells.Length) {
				string debugMessage = string.Format("{0} :: InitEmptyGameBoard :: {1}'s element #{2} is higher than the number of cells in the scene.", "[ERROR] [EE] :: ", arrayName, i.ToString());
				Debug.LogError(debugMessage);
				return;
			}
			ReplaceCell(cells[cellIndex], replacementPrefab);
			replacedCellsIndexes.Add(cellIndex);
		}
	}

	/// <summary>
	/// Restores every cell replaced in the previous game to a normal or safe cell unless it stays
	/// special in the new layout, then empties the list so ReplaceCellsWithPrefab can replace the
	/// new special cells again.
	/// </summary>
	void ResetCells (int[] freeHitPositions, int[] runoutPositions) {
		foreach (int cellIndex in replacedCellsIndexes) {

			// Skip freehit and runout cells
			if (freeHitPositions.Contains(cellIndex) || runoutPositions.Contains(cellIndex)) {
				continue;
			}

			// Safe cells still exist among all other cells
			bool isSafeCell = false;
			int playerIndex = 0;
			for (int i = 0; i < playerStartCells.Length; i++) {
				// Start cells are compared as index + 1; if playerStartCells[2] were 19, cell
				// index 18 would become a safe cell coloured for player index 2. Cells that are
				// not start cells pass player index 0.
				if ((cellIndex + 1) == playerStartCells[i]) {
					playerIndex = i;
					isSafeCell = true;
					break;
				}
			}
			GameObject replacementPrefab = isSafeCell ? safeCell : normalCell;
			// Normal cells and safe cells need to be replaced with color changing variants
			ReplaceColoredCell(cells[cellIndex], replacementPrefab, playerIndex);
		}
		replacedCellsIndexes.Clear();
	}

	void ResetCrowns () {
		if (crownUIs != null) {
			for (int i = 0; i < crownUIs.Length; i++) {
				crownUIs[i].SetActive(false);
			}
		}
	}


	void ResetAllOutCornerVfx() {

		// Destroyed at once so the corner effects are gone before the new board is set up.
		foreach(GameObject go in AllGameCornerVfx) {
			DestroyImmediate(go);

		}

	}

	/// <summary>
	/// Ignores invalid seats or token indexes, then starts the bowled sequence coloured with the
	/// cut player's colour and rechecks the cell the token leaves for several tokens in one cell.
	/// </summary>
	void RemoveCutToken (int playerNumber, int token, int otherPlayerNumber, int otherToken) {

		int playerId = GetPlayerID(playerNumber);
		int otherPlayerId = GetPlayerID(otherPlayerNumber);
		if (playerId == -1 || otherPlayerId == -1) {
			return;
		}

		if (!ValidTokenIndex(playerId, token) || !ValidTokenIndex(otherPlayerId, otherToken)) {
			return;
		}

		ExperienceEngineToken thisToken = tokensByPlayer[playerId][token];
		ExperienceEnginePlayerUI playerUserInterface = playerUIs[playerId - 1];

		Color playerColor = playerColors[playerId - 1];
		Color otherPlayerColor = playerColors[otherPlayerId - 1];

		HandleCutTokenVFX(thisToken.transform, otherPlayerColor);
		StartCoroutine(HandleCutTokenVFX(playerNumber, token, 
			otherPlayerNumber, otherToken, 
			thisToken, playerUserInterface.GetPlayerImageTransform(), playerColor)
		);

		// Check for MHT
		ExperienceEngineCell cell = GetCellFromRelativePos(playerId, thisToken.GetRelativePosition(), token);
		HandleMultiTokenInCell(thisToken, cell, null);
	}

	/// <summary>
	/// Runs the run out sequence for one token after the same seat and token checks, then rechecks
	/// its cell for several tokens in one cell.
	/// </summary>
	void RemoveRunOutToken (int playerNumber, int token) {

		int playerId = GetPlayerID(playerNumber);
		if (playerId == -1) {
			return;
		}

		if (!ValidTokenIndex(playerId, token)) {
			return;
		}

		Color playerColor = playerColors[playerId - 1];
		ExperienceEngineToken thisToken = tokensByPlayer[playerId][token];
		ExperienceEnginePlayerUI playerUserInterface = playerUIs[playerId - 1];
		StartCoroutine(HandleRunOutTokenVFX(playerNumber, token, thisToken, playerUserInterface.GetPlayerImageTransform(), playerColor));

		// Check for MHT
		ExperienceEngineCell cell = GetCellFromRelativePos(playerId, thisToken.GetRelativePosition(), token);
		HandleMultiTokenInCell(thisToken, cell, null);
	}

	/// <summary>
	/// Returns every player whose score equals the highest; for scores 40, 55, 55 and 30 it returns
	/// the two players with 55, and with no tie it holds one id. Needs at least one score UI,
	/// because entry 0 is read without a check.
	/// </summary>
	List<int> GetTiedPlayerIds () {

		List<int> tiedPlayerIds = new List<int>();

		ExperienceEnginePlayerScore[] sortedPlayerScores = playerScoreUIs.OrderByDescending(score => score.GetScore()).ToArray();
		tiedPlayerIds.Add(sortedPlayerScores[0].GetPlayer());
		int highestScore = sortedPlayerScores[0].GetScore();
		
		for (int i = 1; i < sortedPlayerScores.Length; i++) {
			int nextHighestScore = sortedPlayerScores[i].GetScore();
			if (nextHighestScore == highestScore) {
				tiedPlayerIds.Add(sortedPlayerScores[i].GetPlayer());
			}
		}
		
		return tiedPlayerIds;
	}



/// SPAWNS

	GameObject Spawn3DTextVFX (GameObject vfx, Vector3 position, Quaternion rotation) {
		// Returns null when no prefab is given; otherwise the instance is parented to this
		// engine's transform.
		if (vfx != null) {
			GameObject instance = Instantiate(vfx, position, rotation);
			instance.transform.SetParent(transform);;
			return instance;
		}
		return null;
	}

	/// <summary>
	/// Passes the spin result to the effect's animator as the integer "result" and, when the effect
	/// can move, sends it toward the player's score.
	/// </summary>
	void SpawnFreeHitResultVFX (GameObject vfx, Vector3 position, Transform moveToVfxTarget, int result) {
		GameObject vfxInstance = SpawnGenericVFX(vfx, position, Quaternion.identity); // This is essential for auto deletion of VFX
		Animator animator = vfxInstance.GetComponent<Animator>();
		VFXMoveToTarget vfxMoveToTarget = vfxInstance.GetComponent<VFXMoveToTarget>();
		
		if (animator != null) {
			animator.SetInteger("result", result);
		}
		if (vfxMoveToTarget != null) {
			vfxMoveToTarget.SetTarget(moveToVfxTarget);
		}
	}

	/// <summary>
	/// Instantiated directly rather than through SpawnGenericVFX, then coloured, parented and
	/// scaled for the aspect ratio; the instance is not added to tokenRemovedVFX.
	/// </summary>
	void SpawnThrownTokenVFX (Transform tokenTransform, Color playerColor) {
		GameObject vfx = GameObject.Instantiate(thrownTokenVFX, tokenTransform.position, Quaternion.identity);
		vfx.GetComponent<ExperienceEnginePlayerElement>().UpdateColor(playerColor);
		vfx.transform.SetParent(transform);
		VFXColorizer colorizer = vfx.GetComponent<VFXColorizer>();
		if (colorizer != null) {
			colorizer.SetColor(playerColor);
		}

		ExperienceEngineAspectRatioHandler.ApplyAspectRatioScale(vfx.transform);
	}

	void SpawnRemovedTokenVFX (Transform tokenTransform, Color playerColor) {
       // Spawned at the token's position and scale and stored so the next board init can destroy
       // it.
       tokenRemovedVFX.Add(SpawnGenericVFX(removedTokenVFX, tokenTransform.position, Quaternion.identity, tokenTransform.localScale));
	   GameObject vfx = tokenRemovedVFX.Last();
	   
	   ExperienceEnginePlayerElement elementColorizer = vfx.GetComponent<ExperienceEnginePlayerElement>();
		if (elementColorizer != null) {
			elementColorizer.UpdateColor(playerColor);
		}
	}

	void ResetTokenRemovedVFX () {
		foreach (GameObject vfx in tokenRemovedVFX) {
			// Instances already destroyed compare equal to null in Unity and are skipped.
			if (vfx != null) {
				Destroy(vfx);
			}
		}
		tokenRemovedVFX.Clear();
	}




/// SUBSCRIPTIONS

	void SubscribeScoreHistoryCallbacks () {
		// Links each score UI to the history UI at the same index, so that pressing a score shows
		// its history and releasing hides it.
		for (int i = 0; i < playerScoreHistoryUIs.Length; i++) {

			// Don't subscribe if there are no Player Score UIs that match Score History UIs
			if (i >= playerScoreUIs.Length) {
				break;
			}
			
			// The loop variable is shared by all iterations of a for loop, so each lambda captures
			// its own copy; without it every handler would use the final index.
			int currentIndex = i;
			playerScoreUIs[i].MouseDownEvent += () => { playerScoreHistoryUIs[currentIndex].Show(); };
			playerScoreUIs[i].MouseUpEvent += () => { playerScoreHistoryUIs[currentIndex].Hide(); };
		}
	}




// ----------- Coroutines

	IEnumerator CallMethodAfterDelay (Action method, float delayInSeconds) {
		yield return new WaitForSeconds(delayInSeconds);
		method();
	}

	IEnumerator DidCutTokenCallbackAfterDelay (int player, int token, int otherPlayer, int otherToken, float delayInSeconds) {
		yield return new WaitForSeconds(delayInSeconds);
		DidCutTokenCallback(player, token, otherPlayer, otherToken);
	}

	IEnumerator PlayerNumberCallbackAfterDelay (Action<int> callback, int player, float delayInSeconds) {
		yield return new WaitForSeconds(delayInSeconds);
		callback(player);
	}
	



// ---------- Callbacks

	protected void DidOpenBatsmenCallback () {
		if (DidOpenBatsmen != null) {
			DidOpenBatsmen();
		}
	}

	protected void DidRemoveRunOutTokenCallback (int playerNumber, int token) {
		if (DidRemoveRunOutToken != null) {
			DidRemoveRunOutToken(playerNumber, token);
		}
	}

	protected void DidRequestToFreeHitSpinCallback (int playerNumber, int result) {
		if (DidRequestToFreeHitSpin != null) {
			DidRequestToFreeHitSpin (playerNumber, result);
		}
	}

	protected void DidSpinWheelForResultCallback (int playerNumber) {
		if (DidSpinWheelForResult != null) {
			DidSpinWheelForResult(playerNumber);
		}
	}

	protected void DidDisplayGameTieVFXCallback () {
		if (DidDisplayGameTieVFX != null) {
			DidDisplayGameTieVFX();
		}
	}




// ----------- Public Methods

		public void InitEmptyGameBoard (int orientation, int[] freehitPositions, int[] runoutPositions, bool isHotSeatMode) {
			ResetCells(freehitPositions, runoutPositions);
			ReplaceCellsWithPrefab(freehitPositions, freehitCell, "freehitPositions");
			ReplaceCellsWithPrefab(runoutPositions, runoutCell, "runoutPositions");
			InitCells();

			foreach (ExperienceEnginePlayerScore playerScore in playerScoreUIs) {
				playerScore.SetHotSeatMode(isHotSeatMode);
			}

			foreach (ExperienceEnginePlayerScoreHistory playerScoreHistory in playerScoreHistoryUIs) {
				playerScoreHistory.SetHotSeatMode(isHotSeatMode);
			}

			InitEmptyGameBoard(orientation, isHotSeatMode);
			ResetTokenRemovedVFX();
			ResetAllOutCornerVfx();
			InitScoreVfxArray();
		}

		/// <summary>
		/// The banner starts at once; HandleOpeningBatsmenVFX then waits for its length before
		/// opening tokens.
		/// </summary>
		public void OpenBatsmen () {
			GameObject exVFX = SpawnGenericVFX(largeText, largeText.transform.position, Quaternion.identity);
			VFXLargeText exposeText = exVFX.GetComponent<VFXLargeText>();
			exposeText.SetText(openingBatsmenText, openingBatsmenOffsets.x, openingBatsmenOffsets.y, openingBatsmenOffsets.z);
			
			StartCoroutine(HandleOpeningBatsmenVFX());
		}

		public override void MoveTokenImmediate (int playerNumber, int token, int steps) {
			base.MoveTokenImmediate(playerNumber, token, steps);

			// A move of -1 steps also hides the token and plays the removed effect in the player's
			// colour after the base move.
			if (steps == -1) {
				int playerId = GetPlayerID(playerNumber);
				ExperienceEngineToken thisToken = tokensByPlayer[playerId][token];
				thisToken.Hide();

				Color playerColor = playerColors[playerId - 1];
				SpawnRemovedTokenVFX(thisToken.transform, playerColor);
			}
		}

		public void PlayerScoredFifty (int playerNumber) {
			// The flag is set when queued, not when played, so later score updates cannot queue
			// the same milestone again.
			vfxSequencer.QueueVFX(ThirdPriorityVFX, smallTextVFXLength, () => { HandlePlayerScored50VFX(playerNumber); });
			shown50RunsVFX[playerNumber] = true;
		}
		
		public void PlayerScoredHundred (int playerNumber) {
			vfxSequencer.QueueVFX(ThirdPriorityVFX, smallTextVFXLength, () => { HandlePlayerScored100VFX(playerNumber); } );
			shown100RunsVFX[playerNumber] = true;
		}

		public void RemoveCutTokenFromBoard (int playerNumber, int token, int otherPlayerNumber, int otherToken) {
			// Holds the top priority slot for 0.1 + 1.5 + 1.0 = 2.6 seconds with default lengths.
			vfxSequencer.QueueVFX(TopPriorityVFX, cutTokenVFXLength + smallTextVFXLength + thrownTokenVFXLength, () => {
				RemoveCutToken(playerNumber, token, otherPlayerNumber, otherToken);
			});
		}

		public void RemoveRunOutTokenFromBoard (int playerNumber, int token) {
			// Holds the top priority slot for 1.5 + 1.0 = 2.5 seconds with default lengths.
			vfxSequencer.QueueVFX(TopPriorityVFX, smallTextVFXLength + thrownTokenVFXLength, () => {
				RemoveRunOutToken(playerNumber, token);
			});
		}
	
		public void RemovePlayerFromGame (int playerNumber) {
			vfxSequencer.QueueVFX(SecondPriorityVFX, largeTextVFXLength, () => { 
				HandleAllOutVFX(playerNumber);
			});
		}

		// when player ends Game with maxwickets, removes him from game
		public void TriggerAllOutVfx(int playerNum, int max){
			// Queues the all out effect when the player's wickets reached max; for example, 10
			// wickets with max 10 removes the player.
			int playerId = GetPlayerID(playerNum);
			int wickets = GetPlayerWickets(playerId);
			if(wickets >= max){
				RemovePlayerFromGame(playerNum);
			}
		}

		public void TokenEnteredFreeHitZone (int playerNumber, int token) {
			int playerId = GetPlayerID(playerNumber);
			if (playerId == -1) {
				return;
			}
			if (!ValidTokenIndex(playerId, token)) {
				return;
			}

			// Starts with the token that entered the cell, then switches to the player's last
			// token in that cell when it holds several.
			currentFreeHitToken = (ExperienceEngineTokenCricket)tokensByPlayer[playerId][token];

			// Peek at the last Token in the cell
			ExperienceEngineCell cell = GetCellFromRelativePos(playerId, currentFreeHitToken.GetRelativePosition(), token);
			
				if(cell.HasMultipleTokesOfSamePlayer(playerId)){
				
					int[] tokens = cell.GetTokenIdsOfSamePlayer(playerId);
					int lastTokenid = tokens.Last();


					// Token ids from the cell are reduced by one to index tokensByPlayer.
					currentFreeHitToken = (ExperienceEngineTokenCricket)tokensByPlayer[playerId][lastTokenid - 1];
				}


			currentFreeHitToken.ShowFreeHitVFX();
		}

		public void ShowRemainingBalls (int ballsRemaining) {
			if (turnCounterUI != null) {
				turnCounterUI.UpdateCounter(ballsRemaining);
			}

			// Over-up is queued only at these counts, and HandleOverDoneVFX checks them again when
			// it plays.
			if(ballsRemaining == 12 || ballsRemaining == 6){
				vfxSequencer.QueueVFX(FifthPriorityVFX, largeTextVFXLength, () => { 
					HandleOverDoneVFX(ballsRemaining);
				});
			}
		}

		public void UpdatePlayerScore (int playerNumber, int score, int wickets, bool isFreeHit = false) {
			int playerId = GetPlayerID(playerNumber);
			if (playerId == -1) {
				return;
			}
			ExperienceEnginePlayerScore playerScore = playerScoreUIs[playerId - 1];
			// A score of 0 with 0 wickets resets the display and returns before the milestone
			// checks.
			if (score == 0 && wickets == 0) {
				playerScore.ResetScore();
				return;
			}
			playerScore.UpdateScore(score, wickets, isFreeHit);

			// A jump straight to 100 or more queues both milestones in the same call, fifty first.
			if (score >= 50 && !shown50RunsVFX[playerNumber]) {
				PlayerScoredFifty(playerNumber);
			}

			if (score >= 100 && !shown100RunsVFX[playerNumber]) {
				PlayerScoredHundred(playerNumber);
			}
		}

		public string GetPlayerScore(int playerNum){
			int playerId = GetPlayerID(playerNum);
			if (playerId == -1) {
				return "0";
			}
			ExperienceEnginePlayerScore playerScore = playerScoreUIs[playerId - 1];
			// Formatted as runs-wickets, for example "45-2", or "0" for an unknown seat.
			return playerScore.GetScore().ToString() + "-" + playerScore.GetWicket().ToString();
		}

		public int GetPlayerWickets(int playerId){
			if(playerId == -1){
				return 0;
			}
			ExperienceEnginePlayerScore playerScore = playerScoreUIs[playerId - 1];
			return playerScore.GetWicket();
		}

		public void RequestToFreeHitSpin (int playerNumber) {
			if (IsLocalPlayer(playerNumber)) {
				// Queued with a callback, so this priority slot stays busy until
				// VfxDoneCallback(FourthPriorityVFX) is called from the mini game's end handler or
				// from ShowSpinResult.
				vfxSequencer.QueueVFXWithCallback(FourthPriorityVFX, () => {
					HandleFreeHitMiniGame(playerNumber);		
				});
			}
		}

		public void ShowSpinResult (int playerNumber, int result, int intensity) {
			int playerId = GetPlayerID(playerNumber);
			if (playerId == -1) {
				return;
			}
			if (currentFreeHitToken == null) {
				return;
			}

			ExperienceEnginePlayerScore playerScore = playerScoreUIs[playerId - 1];
			// A local player sees the mini game's result effect at its set position after the
			// outro, while other players see the shared result effect at the token; both move
			// toward the player's score.
			if (IsLocalPlayer(playerNumber)) {
				freeHitMiniGame.PlayOutro();
				vfxSequencer.VfxDoneCallback(FourthPriorityVFX);
				SpawnFreeHitResultVFX(freeHitMiniGameResultVFX, freeHitMiniGameResultPosition.position, playerScore.transform, result);
			} else {
				SpawnFreeHitResultVFX(freeHitResultVFX, currentFreeHitToken.transform.position, playerScore.transform, result);
			}
			
			currentFreeHitToken.HideFreeHitVFX();
			currentFreeHitToken = null;

			// DidSpinWheelForResult fires after freeHitResultVFXLength, 0.2 seconds by default.
			StartCoroutine(PlayerNumberCallbackAfterDelay(DidSpinWheelForResultCallback, playerNumber, freeHitResultVFXLength));
		}

		public void ResetToNormalDice () {

		}

		public void GameTie (bool TieViaAllOut, Action action) {
			List<int> tiedPlayerIds = GetTiedPlayerIds();
			// Allows gameTieTokensVFXLength per tied player; with three tied players and default
			// lengths the tie is queued for 2.5 + 3 = 5.5 seconds.
			float tokensVFXLength = gameTieTokensVFXLength * tiedPlayerIds.Count;
			System.Action delayGameTie = () => { vfxSequencer.QueueVFX(FifthPriorityVFX, largeTextVFXLength + tokensVFXLength, () => {
				HandleGameTieVFX(tiedPlayerIds);
			});};
			
			// A tie reached through all outs is queued only when the current effect sequence ends,
			// so it plays after the all out effects; action runs right away in both cases.
			if (TieViaAllOut) {
				vfxSequencer.EndOfVFXSequence += () => { delayGameTie(); };	
			} else {
				delayGameTie();
			}

			action();
		}
		/// <summary>
		/// Queues the same tie effect as GameTie right away, with no wait for the sequence end and
		/// no caller callback.
		/// </summary>
		public void GameTieForEditor() {
			List<int> tiedPlayerIds = GetTiedPlayerIds();
			float tokensVFXLength = gameTieTokensVFXLength * tiedPlayerIds.Count;
			vfxSequencer.QueueVFX(FifthPriorityVFX, largeTextVFXLength + tokensVFXLength, () => {
				HandleGameTieVFX(tiedPlayerIds);
			});
		}

		// At the end of the game, right before ShowGameSummary is called.  This method is in charge of setting up all data required to properly show the Score History for EVERY player
		public void SetScoreHistory (int[] scores, int playerNumber) {
			int playerId = GetPlayerID(playerNumber);
			if (playerId == -1) {
				return;
			}
			playerScoreHistoryUIs[playerId - 1].UpdateHistory(scores);
		}

		/// <summary>
		/// To display all winners of cricket game set up all winners profile here and send it to VFX
		/// </summary>
		/// <param name="winnerSofar"></param>
		public void SetWinnnerPlayerInfo(List<PlayerProfile> winnerSofar){
			_winnerSofar = winnerSofar;
		}

		// active players profile
		public void SetAllAvailablePlayerinfo(List<PlayerProfile> allPlayers) {
			_allplayers = allPlayers;
		}


		/// <summary>
		/// When the game has ended, queues the game summary and calls endCallback once the VFX sequence is over
		/// </summary>
		/// <param name="endCallback"></param>
		public override void ShowGameSummary(int winnerPlayerNumber, System.Action endCallback){
			// endCallback runs when the sequencer reports the end of its sequence, after the
			// summary queued here at the last priority for 2 seconds.
			vfxSequencer.EndOfVFXSequence += 
				() => { endCallback(); };
			vfxSequencer.QueueVFX(LastVFXPriority, 2f, () => {
				HandleGameSummaryVFX(winnerPlayerNumber);	
			});
		}



// ---------Language handlers

private void Localize(string languageKey) {
	// Reads the template for the balls-left text from the lang_eng map and passes its translation
	// to the action mapped to languageKey; the result becomes the ballsLeft label.
	Dictionary<string,Dictionary<string,string>> langMap = _LocalizationManager.GetlangMap();

	string lang = "lang_eng";
	
	ballsLeft.text = _LocalizationManager.GetActionMap ()[languageKey] (
		LocalizationManager.Translate(langMap[lang]["GAME_CRICKET_BALLS_LEFT"])
		);

}

}

}
