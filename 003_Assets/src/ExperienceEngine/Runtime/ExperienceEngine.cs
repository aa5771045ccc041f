/*
 * Drives a Unity board-game scene. At startup it collects the scene's cells, tokens, player
 * panels, dice and timer, then exposes a turn-by-turn API that outer game logic calls with
 * zero-based player numbers. Each call turns the player number into a corner ID through
 * activePlayerIds, which SetPlayers must fill first, and uses that ID to pick the panel, color and
 * token list. Token moves turn a relative track position into a cell index counted from the
 * player's start cell, and a per-cell token registry keeps stacked-token visuals in step. Calls
 * that arrive while the nested VFXSequencer is playing wait until its sequence ends; the sequencer
 * runs queued effects in ascending priority order, stepped from Update.
 */
using EE;
using static LPUnidux;
using System.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Firebase.Analytics;
using path = System.IO.Path;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using BestHTTP;


namespace EE
{

	public class ExperienceEngine : MonoBehaviour
	{
		#region public vars
		/// <summary>
		/// One-based index of each player's start cell, read at player ID minus one; if entry 1
		/// holds 14, player ID 2 starts on cells[13].
		/// </summary>
		public int[] playerStartCells;
		public int curMode;
		/// <summary>
		/// Indexed by player ID minus one. SetGameBoardOrientation rotates these entries in place
		/// and SetPlayerColors replaces the whole array.
		/// </summary>
		public Color[] playerColors = new[] { DefaultColors.Player1, DefaultColors.Player2, DefaultColors.Player3, DefaultColors.Player4 };

		public GameObject topPlayerCrown;
		public GameObject firstCutVFXShort;
		public GameObject playerTurnVFX;
		public GameObject additionalTurnVFX;
		public GameObject twoSixesVFX;
		public GameObject tokenCutVFX;
		public GameObject timeOutVFX;
		public GameObject yahtzeeText;
		public ExperienceEngineFlagDataObject flagDataObject;
		public ExperienceEngineDiceTypeDataObject diceTypeDataObject;
		public Transform audioChatController;
		public Transform chatParent;
		public GameObject Dice3D;
		public GameObject gameBoardRef;
		public GameObject logoHeader;
		#endregion

		#region protected vars
		protected bool isHotSeat;
		protected bool isOnlineMultiplayer;
		/// <summary>
		/// Set by RequestDiceRoll and cleared by RollDiceForResult, so a result roll can tell
		/// whether a request came first.
		/// </summary>
		protected bool isRequestingRoll;
		/// <summary>
		/// Counts intensity-1 rolls in the current turn: 0 selects the additional-turn effect and 1
		/// or more the two-sixes effect. SetPlayerInactive sets it back to 0.
		/// </summary>
		protected int currentPlayerGoodResultDice;
		/// <summary>
		/// Read by HandleCutTokenVFX to choose the cut animation's side; MoveTokenForward updates
		/// it only when both the start and the end cell are known.
		/// </summary>
		protected Vector2 lastTokenMovementDirection;                    // vector pointing to the direction of last token motion
		protected ExperienceEngineCell[] cells;
		protected ExperienceEnginePlayerUI[] playerUIs;
		protected ExperienceEngineEmojiUI[] emojiUIs;
		protected GameObject[] crownUIs;
		/// <summary>
		/// Keys are one-based player numbers (the API's zero-based number plus one); values are
		/// corner player IDs, used as playerUIs[id - 1] and playerColors[id - 1].
		/// </summary>
		protected Dictionary<int, int> activePlayerIds;                  // [player number] : [player id]
		/// <summary>
		/// Indexed by the API's zero-based player number; assigned at the end of SetPlayers.
		/// </summary>
		protected PlayerProfile[] activePlayerProfiles;                 // in case the board changes we want a profile for things like bot controllers to have access to
		protected Dictionary<string, int> cutTokens = new Dictionary<string, int>();
		protected Dictionary<string, int> cutTokensShort = new Dictionary<string, int>();
		/// <summary>
		/// Each list is sorted by token ID in InitData, so a list position is the token index that
		/// API calls pass in.
		/// </summary>
		protected Dictionary<int, List<ExperienceEngineToken>> tokensByPlayer = new Dictionary<int, List<ExperienceEngineToken>>();     // [player id] : [list of token scripts]
																																		// fix for multi tokens
		protected Dictionary<int, List<ExperienceEngineToken>> tokensInCell = new Dictionary<int, List<ExperienceEngineToken>>(); //[ cell index ] : [list of tokens]
		protected ExperienceEngineGemsUI gemsUI;
		protected ExperienceEngineRewardsUI rewardsUI;
		protected ExperienceEngineDice dice;
		#endregion

		#region private vars
		/// <summary>
		/// Cells highlighted by SetCellInteractive, kept so ResetCellInteractive can find and clear
		/// the one holding a given token.
		/// </summary>
		private HashSet<ExperienceEngineCell> interactiveCells = new HashSet<ExperienceEngineCell>();
		/// <summary>
		/// Player numbers that held a crown on the previous SetCrownForTopPlayer call, used to
		/// switch off crowns no longer earned.
		/// </summary>
		private List<int> prevToppers = new List<int>();
		private List<int> currentToppers = new List<int>();
		private GameObject activePlayerVFX;
		private GameObject activeCornerVFX;
		private GameObject activeAdditionalTurnVFX;
		private GameObject activeTimeOutVFX;
		/// <summary>
		/// These three are static, so every engine instance shares them; the transition prefabs
		/// load in InitTransitionVFX during Start.
		/// </summary>
		private static GameObject inTransitionVFX;
		private static GameObject outTransitionVFX;
		private static GameObject activeWinnerOrLoserVFX;
		/// <summary>
		/// Unrotated copy of playerColors taken at Start, so each board orientation rotates from
		/// the same base rather than from an earlier rotation.
		/// </summary>
		private Color[] initPlayerColors = new[] { DefaultColors.Player1, DefaultColors.Player2, DefaultColors.Player3, DefaultColors.Player4 };
		/// <summary>
		/// The negative x marks that no scale has been captured yet; ReplaceCell stores the first
		/// replaced cell's local scale here and reuses it for every later replacement.
		/// </summary>
		private Vector3 defaultCellScale = new Vector3(-1, -1, -1);
		/// <summary>
		/// Filled on first access through FlagsData.
		/// </summary>
		private Dictionary<string, ExperienceEngineFlagData> _flagData;
		#endregion

		#region protected exposed vars
		protected ExperienceEngineTimer timer;
		protected VFXSequencer vfxSequencer = new VFXSequencer();
		#endregion
		#region Assign Same Position

		/// <summary>
		/// Captured from Dice3D in InitDiceStyle and restored by ResetDicePosition when the game
		/// summary shows.
		/// </summary>
		public Vector3 DiceConstPos = new Vector3(0, 0, 0);

		#endregion

		// different corner transforms for ememies and players
		public Transform[] playerCorners = new Transform[4];

		#region public exposed vars
		/// <summary>
		/// Format string; ShowGameSummary fills {0} with the winner's zero-based player number plus
		/// one.
		/// </summary>
		public string localWinnerText = "Player {0} wins!";
		public string onlineWinnerText = "You win!";
		public string runnerUpText = "Runner Up!";
		public GameObject[] playerAvatarBorders = new GameObject[4];
		#endregion


		#region Callbacks
		public delegate void NoArgsCallback();
		public delegate void DidRequestTokenSelectionCallback(int playerNumber, int tokenNumber, int selectedMove);
		public delegate void MoveTokenCallback(int playerNumber, int token, int steps);
		public delegate void PlayerNumberAndTokenCallback(int playerNumber, int token);
		public delegate void CutTokenCallBack(int playerNumber, int token, int otherPlayerNumber, int otherToken);
		public delegate void PlayerNumberCallback(int playerNumber);
		public delegate void EmojiCallback(int playerNumber, EmojiState state);
		public delegate void AudioStateChangeCallback(int playerNumber, CallStatus status);
		/// <summary>
		/// These delegates are raised through null-checked wrapper methods below; every
		/// playerNumber they pass is zero-based.
		/// </summary>
		public PlayerNumberCallback DidRequestDiceRoll;
		public PlayerNumberCallback DidRollDiceForResult;
		public DidRequestTokenSelectionCallback DidRequestTokenSelection;
		public MoveTokenCallback DidMoveToken;
		public PlayerNumberAndTokenCallback DidUnlockToken;
		public CutTokenCallBack DidCutToken;
		public PlayerNumberCallback DidStopAutoPlay;
		public EmojiCallback DidSelectEmoji;
		public AudioStateChangeCallback DidAudioStateChanged;
		#endregion
		/// <summary>
		/// Cleared by HideAudioChatItems; while false, StartChat and StartChatForRematch do
		/// nothing.
		/// </summary>
		protected bool isAudioChatValid = true;
		public List<byte[]> ProfileImageByte;
		private List<Texture2D> profileimage;

		/// <summary>
		/// Lazily loads and caches the flag table from flagDataObject on first read, so
		/// flagDataObject must be assigned before the first access; Start only logs a warning when
		/// it is missing.
		/// </summary>
		private Dictionary<string, ExperienceEngineFlagData> FlagsData
		{
			get
			{
				if (_flagData == null)
				{
					_flagData = flagDataObject.GetFlagsData();
				}
				return _flagData;
			}
		}

		public void SetDiceIntractableCallBack()
        {
			// Turns dice input back on.
			dice.SetInteractionState(true);
        }
		#region Unity Callbacks
		/// <summary>
		/// The order matters: colors are copied before anything recolors them, InitData finds the
		/// dice before InitDiceStyle styles it, and transition prefabs load before any static
		/// transition call.
		/// </summary>
		protected virtual void Start()
		{
			ProfileImageByte = new List<byte[]>();
			profileimage = new List<Texture2D>();
			if (flagDataObject == null)
			{
				Debug.LogWarning("[Warning] [EE] :: Flag Data is not set up on the experience engine");
			}
			InitPlayerColors();
			InitData();
			InitPlayerElements();
			InitTransitionVFX();
			InitDiceStyle();
		}
        #endregion

        #region Unity Callbacks
        protected virtual void Update()
		{
			// The sequencer has no MonoBehaviour of its own, so it advances only through this
			// per-frame call.
			vfxSequencer.Update();
		}

		protected virtual void OnDestroy()
		{
			// Drops pending end-of-sequence handlers so deferred API calls do not run after the
			// engine is gone.
			vfxSequencer.Destroy();
		}
		#endregion

		#region private methods
		/// <summary>
		/// Unity calls Reset when the component is added or reset in the editor. Adding the base
		/// class directly removes it at once, while derived engines pass the check.
		/// </summary>
		private void Reset()
		{
			var type = GetType();

			if (type.IsSubclassOf(typeof(ExperienceEngine)))
			{
				return;
			}
			Debug.LogError("[Warning] [EE] :: ExperienceEngine base component should not be added to the scene. Please use a specific implementation (ExperienceEngineClassic or ExperienceEngineCricket) instead.");
			DestroyImmediate(this);
		}

		// stores the initial colors so we can reorient them which each board setup
		private void InitPlayerColors()
		{
			// Copies the values one by one so later edits to playerColors leave this base copy
			// unchanged.
			initPlayerColors = new Color[playerColors.Length];
			for (int i = 0; i < playerColors.Length; ++i)
			{
				initPlayerColors[i] = playerColors[i];
			}
		}

        /// <summary>
        ///  We grab the data objects in the scene in initData
        /// </summary>
        private void InitData()
		{
			// Cells come first so the cells array is ready before tokens, UIs, dice and timer are
			// found.
			InitCells();

			ExperienceEngineToken[] tokens = FindObjectsOfType<ExperienceEngineToken>();
			ExperienceEnginePlayerUI[] playerUIs = FindObjectsOfType<ExperienceEnginePlayerUI>();
			ExperienceEngineEmojiUI[] emojiUIs = FindObjectsOfType<ExperienceEngineEmojiUI>();

			// Sorting by GetPlayer makes array position equal to player ID minus one, which every
			// playerUIs[id - 1] and emojiUIs[id - 1] lookup relies on.
			this.playerUIs = playerUIs.OrderBy(playerUI => playerUI.GetPlayer()).ToArray();
			this.emojiUIs = emojiUIs.OrderBy(emojiUI => emojiUI.GetPlayer()).ToArray();

			for (int i = 0; i < tokens.Length; ++i)
			{
				ExperienceEngineToken token = tokens[i];
				int player = token.GetPlayer();
				// Every token reports taps to TokenSelectionCallback, which turns the token's
				// player ID back into a zero-based player number.
				token.SetTokenSelectionCallback(TokenSelectionCallback);

				if (!tokensByPlayer.ContainsKey(player))
				{
					tokensByPlayer.Add(player, new List<ExperienceEngineToken>());
				}

				tokensByPlayer[player].Add(token);
			}
			// The keys are copied first because writing the sorted list back through the indexer
			// while enumerating Keys would throw.
			foreach (var key in System.Linq.Enumerable.ToArray(tokensByPlayer.Keys))
			{
				tokensByPlayer[key] = tokensByPlayer[key].OrderBy(token => token.GetTokenID()).ToList();
			}

			dice = FindObjectOfType<ExperienceEngineDice>();
			// The dice report roll requests and finished rolls through these two methods, which
			// forward to the public delegates.
			dice.SetCallbacks(RequestRollCallback, DidRollDiceCallback);

			timer = FindObjectOfType<ExperienceEngineTimer>();
			// The timer starts hidden and appears only when the dice raise FadeOutEvent.
			timer.Hide(true);
			dice.FadeOutEvent += () =>
			{
				timer.Hide(false);
			};

			gemsUI = FindObjectOfType<ExperienceEngineGemsUI>();
			rewardsUI = FindObjectOfType<ExperienceEngineRewardsUI>();
		}


		/// <summary>
		/// Gives every cell a depth and render order from its height on screen, and rebuilds the
		/// cells array sorted by cell index so cells[index - 1] is the cell with that index.
		/// </summary>
		protected void InitCells()
		{
			this.cells = null;

			ExperienceEngineCell[] cells = FindObjectsOfType<ExperienceEngineCell>();

			this.cells = cells.OrderBy(cell => cell.GetIndex()).ToArray();
			ExperienceEngineCell[] sortedCells = cells.OrderBy(cell => cell.transform.position.y).ToArray();

			Transform cameraTransform = Camera.main.transform;
            float cameraZPosition = cameraTransform.position.z;
            int forwardDir = (int)cameraTransform.forward.z;
			// Worked case: camera at z = -10 looking along +z gives forwardDir 1, so the lowest
			// cell gets z -9 and order N, the next z -8 and order N-1, and so on. The cast keeps
			// ±1 only for a camera looking straight along z; any smaller z component becomes 0 and
			// gives all cells one depth and one order.
			int zAssigned = Mathf.FloorToInt(cameraZPosition) + forwardDir;
			int order = forwardDir > 0 ? sortedCells.Length : 0;

			for (int i = 0; i < sortedCells.Length; ++i)
			{
				sortedCells[i].SetZPosition(zAssigned);
				sortedCells[i].SetRenderOrderOffset(order);
				zAssigned += forwardDir;
				order -= forwardDir;
			}
		}

		/// <summary>
		/// Generic assertions performed on board state initialiation
		/// </summary>
		protected virtual void AssertData()
		{
			// assert that all players have the expected number of tokens
			for (int p = 1; p < 4; ++p)
			{
				List<ExperienceEngineToken> tokens = tokensByPlayer[p];
			}             
		}

		private void InitPlayerElements()
		{
			// Colors every player element by its one-based player number, so player 1 takes
			// playerColors[0].
			ExperienceEnginePlayerElement[] playerElements = FindObjectsOfType<ExperienceEnginePlayerElement>();
			for (int i = 0; i < playerElements.Length; ++i)
			{
				ExperienceEnginePlayerElement playerElement = playerElements[i];
				int player = playerElement.GetPlayer();
				playerElement.UpdateColor(playerColors[player - 1]);
			}
		}

		/// <summary>
		/// Initializes the cooresponding crowns at the coreesponding players
		/// </summary>
		private void InitCrowns()
		{
			// Builds one hidden crown per player panel, parented to that panel at its image
			// position; crown i belongs to player ID i + 1.
			crownUIs = new GameObject[playerUIs.Length];
			for (int i = 0; i < crownUIs.Length; ++i)
			{
				ExperienceEnginePlayerUI playerUI = playerUIs[i];
				Transform imageTransform = playerUI.GetPlayerImageTransform();
				crownUIs[i] = Instantiate(topPlayerCrown, imageTransform.position, imageTransform.localRotation);
				crownUIs[i].transform.SetParent(playerUI.transform);
				crownUIs[i].SetActive(false);
			}
		}

		private void InitTransitionVFX()
		{
			// Loaded into static fields so the static transition methods can use them later.
			inTransitionVFX = Resources.Load<GameObject>("VFX_InTransition");
			outTransitionVFX = Resources.Load<GameObject>("VFX_OutTransition");
		}

		private void InitDiceStyle()
		{
			// Reads Dice3D before the dice null check, so Dice3D must always be assigned.
			DiceConstPos = Dice3D.transform.position;
			if (dice != null)
			{
                // The dice style comes from the user's saved dice type, looked up in
                // diceTypeDataObject.
                ExperienceEngineUserCustomizationSingleton custom = ExperienceEngineUserCustomizationSingleton.GetInstance();
                DiceType type = custom.GetDiceType();
				ExperienceEngineDiceTypeData data = diceTypeDataObject.GetDataFromType(type);
				dice.InitStyle(data);
			}
		}

		private void InitGameTypeDataAndUI(int computerPlayers, int networkedPlayers)
		{
			// Any networked player means online; no networked and at least one computer player
			// means offline. With neither, the previous value stays.
			if (networkedPlayers == 0 && computerPlayers >= 1)
			{
				isOnlineMultiplayer = false;
			}
			else if (networkedPlayers > 0)
			{
				isOnlineMultiplayer = true;
			}

			foreach (ExperienceEnginePlayerUI playerUI in playerUIs)
			{
				playerUI.SetPlayerGameTypeState(isHotSeat, isOnlineMultiplayer);
			}
		}

		/// <summary>
		/// Resets all active tokens to player corners
		/// </summary>
		/// <param name="hideTokens"></param>
		protected void ResetTokens(bool hideTokens)
		{
			// Every known token returns to its corner; with hideTokens true each is also hidden.
			foreach (int player in tokensByPlayer.Keys)
			{
				List<ExperienceEngineToken> tokens = tokensByPlayer[player];
				foreach (ExperienceEngineToken token in tokens)
				{
					token.ResetToCorner();
					if (hideTokens)
					{
						token.Hide();
					}
				}
			}
		}

		protected void ResetCells()
		{
			foreach (var cell in cells)
			{
				// Clears each cell's stacked-token visuals and starts a fresh registry, so no
				// token is treated as sharing a cell with tokens from a previous board.
				cell.ResetMultiToken();
			}

			tokensInCell = new Dictionary<int, List<ExperienceEngineToken>>();
		}

		protected void SetUIHotSeatMode(bool isHotSeatMode)
		{
			foreach (ExperienceEnginePlayerUI playerUI in playerUIs)
			{
				// Hot-seat mode passes the new value, while isHotSeat itself is updated afterward
				// by InitEmptyGameBoard.
				playerUI.SetHotSeatMode(isHotSeatMode);
				playerUI.SetPlayerGameTypeState(isHotSeatMode, isOnlineMultiplayer);
			}

			ExperienceEngineEmojiUI[] emojiUIs = FindObjectsOfType<ExperienceEngineEmojiUI>();
			foreach (ExperienceEngineEmojiUI emojiUI in emojiUIs)
			{
				emojiUI.SetHotseatMode(isHotSeatMode);
			}
		}
		#endregion

		#region protected methods
		private bool PlayerInitialized(int player)
		{
			// A null map means SetPlayers has never run; a missing key means the corner is not
			// active in this board.
			if (activePlayerIds == null)
			{
				Debug.LogError("[ERROR] [EE] :: SetPlayers needs to be called once before any other calls that require a player number");
				return false;
			}

			if (!activePlayerIds.ContainsKey(player))
			{
				Debug.LogWarning("[ERROR] [EE] :: Player " + player + " does not exist in the current board state");
				return false;
			}
			return true;
		}

		public int GetPlayerID(int playerNumber)
		{
			// Worked case: playerNumber 0 looks up key 1; if activePlayerIds holds {1: 3}, the
			// result is corner ID 3 and callers use playerUIs[2]. Returns -1 when the player is
			// unknown.
			int intPlayerNumber = playerNumber + 1;
			if (!PlayerInitialized(intPlayerNumber))
			{
				return -1;
			}
			return activePlayerIds[intPlayerNumber];
		}

		protected int GetPlayerNumber(int playerId)
		{
			// Reverse of GetPlayerID by linear search: a player ID of 3 stored under key 1 returns
			// 0. Returns -1 when the ID is not active.
			int[] ids = activePlayerIds.Keys.ToArray();
			for (int i = 0; i < ids.Length; ++i)
			{
				if (activePlayerIds[ids[i]] == playerId)
				{
					int playerNumberCallback = ids[i] - 1;
					return playerNumberCallback;
				}
			}

			return -1;
		}

		protected bool ValidTokenIndex(int playerId, int token)
		{
			// Checks only the upper bound, and requires playerId to already be a key in
			// tokensByPlayer.
			if (token >= tokensByPlayer[playerId].Count)
			{
				string err = string.Format("{0}Token with index {1} does not exist in the current game state", "[ERROR] [EE] :: ", token);
				Debug.LogError(err);
				return false;
			}

			return true;
		}

		protected bool IsLocalPlayer(int playerNumber)
		{
			// Reads the profile by zero-based player number; a null profile is caught, logged and
			// treated as not local.
			PlayerProfile profile = activePlayerProfiles[playerNumber];

           try
            {
                if (profile.isLocalPlayer && !profile.isComputerPlayer)
                {
                    return true;
                }
            }
            catch
            {
                LudoLogger.LogNullException("ExperiencEngine", nameof(IsLocalPlayer), nameof(profile));
            }
			

			return false;
		}

		protected IEnumerator DelayRollDiceForResult(int playerNumber, int result, int intensity)
		{
			// Waits one frame so the roll request that was just made settles before the result
			// roll is applied.
			yield return new WaitForEndOfFrame();
			RollDiceForResult(playerNumber, result, intensity);
		}

		protected IEnumerator DelayVFX(int playerNumber)
		{
			yield return new WaitForSeconds(0.2f);
		}
		#endregion

		#region Move Token
		private void SetTokenUnlockableState(int playerNumber, int token, bool state)
		{
			int player = GetPlayerID(playerNumber);
			if (player == -1)
			{
				return;
			}
			if (!ValidTokenIndex(player, token))
			{
				return;
			}

			// Unlocking applies only to a token still in its corner, which relative position 0
			// marks.
			int relativePosition = tokensByPlayer[player][token].GetRelativePosition();
			if (relativePosition != 0)
			{
				Debug.LogWarning("[Warning] [EE] :: Token is not on a corner position. Please use [SetTokenMovable] when tokens are on a cell.");
				return;
			}

			bool localPlayer = IsLocalPlayer(playerNumber);

			tokensByPlayer[player][token].SetCanInteractState(state, localPlayer);
		}

		/// <summary>
		/// Highlights or un-highlights a token that is already on the track, along with the cell it
		/// stands on.
		/// </summary>
		private void SetTokenMovableState(int playerNumber, int token, bool state)
		{
			int player = GetPlayerID(playerNumber);
			if (player == -1)
			{
				return;
			}

			if (!ValidTokenIndex(player, token))
			{
				return;
			}
			int relativePosition = tokensByPlayer[player][token].GetRelativePosition();

			if (relativePosition == 0)
			{
				Debug.LogWarning("[Warning] [EE] :: Token is not on a cell position. Please use [SetTokenUnlockable] when tokens are on the corner.");
				return;
			}


			// The cell is derived from the player's start cell and the token's relative position,
			// not read from the token.
			ExperienceEngineCell targetCell = GetCellFromRelativePos(player, relativePosition, token);
			bool localPlayer = IsLocalPlayer(playerNumber);
			tokensByPlayer[player][token].SetCanInteractState(state, localPlayer, targetCell);


			// The false passed here marks this highlight as not coming from SetCellInteractive.
			if(state)
			{
				targetCell.SetInteractiveCell(playerNumber, token, false);
			}
			else
			{
				targetCell.ResetInteractiveCell();
			}
		}

		    /// <summary>
		    /// Like SetTokenMovableState, but the cell is added to interactiveCells so it can be
		    /// cleared later. If the token has no cell, it falls back to making the token
		    /// unlockable in its corner.
		    /// </summary>
		    private void SetCellInteractive(int playerNumber, int token)
		    {
				int player = GetPlayerID(playerNumber);
				if (player == -1)
		        {
					return;
				}

				if (!ValidTokenIndex(player, token))
				{
					return;
				}

				ExperienceEngineToken etoken = tokensByPlayer[player][token];
				int relativePosition = etoken.GetRelativePosition();
				ExperienceEngineCell targetCell = GetCellFromRelativePos(player, relativePosition, token);
				
				if(targetCell == null)
				{
					Debug.LogWarning("[Warning] [EE] :: Token is not on a cell position. Please use [SetTokenUnlockable] when tokens are on the player corner.");
					SetTokenUnlockableState(playerNumber, token, true);
					return;
				}

				bool localPlayer = IsLocalPlayer(playerNumber);
				etoken.SetCanInteractState(true, localPlayer);
				
				targetCell.SetInteractiveCell(playerNumber, token, true);
				interactiveCells.Add(targetCell);
		    }

		    /// <summary>
		    /// Turns the token's interaction off, then clears only the cell whose last interactive
		    /// token is this one.
		    /// </summary>
		    private void ResetCellInteractive(int playerNumber, int token)
		    {
				int player = GetPlayerID(playerNumber);
				if (player == -1)
				{
					return;
				}

				if (!ValidTokenIndex(player, token))
				{
					return;
				}

				bool localPlayer = IsLocalPlayer(playerNumber);

				ExperienceEngineToken etoken = tokensByPlayer[player][token];
				etoken.SetCanInteractState(false, localPlayer);

				foreach (var cell in interactiveCells)
				{
					bool wasLast = cell.WasLastInteractiveToken(playerNumber, token);

					if(wasLast)
					{
						cell.ResetInteractiveCell();
						// Returning right after Remove keeps the loop from advancing over the set
						// it just changed.
						interactiveCells.Remove(cell);
						return;
					}
				}		
		    }

		/// <summary>
		/// Gets rid of cell in place, and returns the new cell game object in cells list
		/// </summary>
		protected GameObject ReplaceCell(ExperienceEngineCell cell,  GameObject prefab)
		{
			// The new cell takes the old one's position, parent, index and captured default scale,
			// and its name is taken from the prefab. The cells array is not touched here, so
			// callers keep their own references in step.
			GameObject gameObject = Instantiate(prefab, cell.transform.position, cell.transform.localRotation);
            gameObject.transform.SetParent(cell.transform.parent);
            if (defaultCellScale.x < 0)
			{
				defaultCellScale = cell.transform.localScale;
			}           

            gameObject.transform.localScale = defaultCellScale;
            gameObject.name = prefab.name;

			ExperienceEngineCell excell = gameObject.GetComponent<ExperienceEngineCell>();
			excell.SetIndex(cell.GetIndex());

            // Destroy runs later in the frame, so the old cell is deactivated first to hide it at
            // once.
            cell.gameObject.SetActive(false);
            Destroy(cell.gameObject);

			ExperienceEngineAspectRatioHandler.ApplyAspectRatioScale(gameObject.transform);

			return gameObject;
		}

		protected void ReplaceColoredCell(ExperienceEngineCell cell,  GameObject prefab, int playerId)
		{
			GameObject gameObject = ReplaceCell(cell, prefab);
			SetUpColoredCell(gameObject,  playerId);
		}

		protected void SetUpColoredCell(GameObject cellGameObject, int playerId)
		{
			// Unlike most lookups, this indexes playerColors by playerId directly, with no minus
			// one.
			Color c = playerColors[playerId];
			ExperienceEnginePlayerElement pElement = cellGameObject.GetComponent<ExperienceEnginePlayerElement>();
			if (pElement != null)
			{
				pElement.UpdateColor(c);
			}
		}

		protected ExperienceEngineCell GetPlayerStartCell(int playerId)
		{
			// Both lookups are one-based: a player ID of 2 reads playerStartCells[1], and a start
			// index of 14 returns cells[13].
			int startingIndex = playerStartCells[playerId - 1];

			ExperienceEngineCell startCell = cells[startingIndex - 1];
			return startCell;
		}

		/// <summary>
		/// Worked case: start cell 14 and relative position 1 give 14 (the start cell itself), and
		/// position 5 gives 18. Position 0 (the corner) gives 0. Derived engines can override this
		/// to change the mapping.
		/// </summary>
		protected virtual int GetCellIndexFromRelativeTokenPos(int playerId, int relativePos)
		{
			if (relativePos == 0)
			{
				return 0;
			}

			int playerIndex = playerId - 1;
			int startIndex = playerStartCells[playerIndex];
			int adjustBy = relativePos + (startIndex - 1);

			return adjustBy;
		}

		protected virtual ExperienceEngineCell GetCellFromRelativePos(int playerId, int tokenRelativePosition, int token)
		{
			// Positions 0 and -1 both yield null; any other position goes through
			// GetCellIndexFromRelativeTokenPos.
			if (tokenRelativePosition == 0 || tokenRelativePosition == -1)
			{
				return default(ExperienceEngineCell);
			}

			int adjustBy = GetCellIndexFromRelativeTokenPos(playerId, tokenRelativePosition);

			ExperienceEngineCell startCell = cells[adjustBy - 1];
			return startCell;
		}


		protected virtual ExperienceEngineCell[] GetTokenPathCells(int playerId, ExperienceEngineToken token,
			int steps)
		{
			// Builds the cells for each step after the current position: from position 3 with 2
			// steps it maps positions 4 and 5, so the last entry is the destination.
			int relativePosition = token.GetRelativePosition();

			List<int> indexes = new List<int>();

			for (int i = 1; i <= steps; ++i)
			{
				int adjustBy = GetCellIndexFromRelativeTokenPos(playerId, relativePosition + i);
				indexes.Add(adjustBy);
			}

			return GetCellsFromIndexes(indexes.ToArray());
		}

		protected ExperienceEngineCell[] GetCellsFromIndexes(int[] indexes)
		{
			List<ExperienceEngineCell> path = new List<ExperienceEngineCell>();
			foreach (int index in indexes)
			{
				// First throws when no cell has the index, so every requested index must exist on
				// the board.
				ExperienceEngineCell cell = cells.First(c => c.GetIndex() == index);
				path.Add(cell);
			}

			return path.ToArray();
		}

		// check if a token's moving to another multi token
		protected void HandleMultiTokenInCell(ExperienceEngineToken token, ExperienceEngineCell currentCell, ExperienceEngineCell targetCell)
		{
			// remove the current token from tokensInCell at currentcell.index
			if (currentCell != null)
			{
				// The current cell must already have a registry entry, which exists once a token
				// has been moved onto it through this method.
				int currCellIndex = currentCell.GetIndex();
				tokensInCell[currCellIndex].Remove(token);
				currentCell.RemoveToken(token.GetPlayer(), token.GetTokenID());

				// now if there is only one token in tokensInCell are currentCell.index then we reset the multi token state of that cell
				if (tokensInCell[currCellIndex].Count == 1)
				{
					// With one token left, the survivor returns to its normal single-token look.
					SetMultiTokenState(tokensInCell[currCellIndex].ToArray(), currentCell, false, false);
				}
				// if its multi, it should be a new multi
				else if (tokensInCell[currCellIndex].Count > 1)
				{
					// Two or more tokens remaining are re-stacked at once, because no movement is
					// pending in the cell being left.
					SetMultiTokenState(tokensInCell[currCellIndex].ToArray(), currentCell, true, true);
				}
				else if (tokensInCell[currCellIndex].Count == 0)
				{
					// An emptied cell clears its stack state directly.
					currentCell.ResetMultiToken();
				}
			}
			// check if the target index exists in tokens in cell
			if (targetCell != null)
			{
				int targetCellIndex = targetCell.GetIndex();
				if (!tokensInCell.ContainsKey(targetCellIndex))
				{
					tokensInCell.Add(targetCellIndex, new List<ExperienceEngineToken>());
				}
				// The moving token is appended, so it becomes the last token in the list that
				// SetMultiTokenState reads.
				tokensInCell[targetCellIndex].Add(token);
				targetCell.AddToken(token.GetPlayer(), token.GetTokenID());
				int currentTokensInTargetCell = tokensInCell[targetCellIndex].Count;
				// if there is at least one token at that index, this means we need to set the multi token state for currentCell and the new cell
				if (currentTokensInTargetCell > 1)
				{
					// Arrival stacking is not instant: it waits for the moving token's movement to
					// end.
					SetMultiTokenState(tokensInCell[targetCellIndex].ToArray(), targetCell, true, false);
				}
				else
				{
					SetMultiTokenState(tokensInCell[targetCellIndex].ToArray(), targetCell, false, false);
				}
			}
		}

		/// <summary>
		/// multiTokenState true stacks every token in the cell, either now or when the last listed
		/// token's movement ends. False resets only tokens[0], so it expects a one-token array.
		/// </summary>
		private void SetMultiTokenState(ExperienceEngineToken[] tokens, ExperienceEngineCell targetCell, bool multiTokenState, bool isInstant)
		{
			if (multiTokenState)
			{
				if (isInstant)
				{
					for (int i = 0; i < tokens.Length; i++)
					{
						tokens[i].ApplyMultiToken(targetCell);
					}
				}
				else
				{
					// The last token is the one just moved in, so every token's ApplyMultiToken is
					// attached to the end of its movement and the stack forms once it lands.
					ExperienceEngineToken lastToken = tokens.Last();
					lastToken.SetMultiTokenEventCell(targetCell);
					for (int i = 0; i < tokens.Length; ++i)
					{
						ExperienceEngineToken token = tokens[i];
						lastToken.EndOfMovementEvent += token.ApplyMultiToken;
					}
				}

			}
			else
			{
				// if its just one token in the cell then the tokens array position zero is the only thing in the array and can therefore only be the zero position
				tokens[0].ResetMultiToken(targetCell, false);
			}
		}
		#endregion

		#region FX
		protected void HandleCutTokenVFX(Transform targetTransform,
			Color attackerColor)
		{
			// The cut effect spawns as 3D particles at the cut token, and its side and tint come
			// from the attacker.
			GameObject vfxGO = SpawnGenericVFX(tokenCutVFX, targetTransform.position, Quaternion.identity, true);

			Animator anim = vfxGO.GetComponent<Animator>();
			if (anim != null)
			{
				// Worked case: a last move of (+1, 0) or (0, -1) plays the right-hand animation,
				// and (-1, +1) plays the left-hand one.
				bool isRight = lastTokenMovementDirection.x > 0 || lastTokenMovementDirection.y < 0 ? true : false;
				anim.SetBool("isRight", isRight);
			}

			VFXColorizer vfxColorizer = vfxGO.GetComponent<VFXColorizer>();
			if (vfxColorizer != null)
			{
				vfxColorizer.SetColor(attackerColor);
			}
		}

		/// <summary>
		/// Normalizes the transform of VFX to keep the different size of background coming from WXGA and FHD
		/// </summary>
		protected GameObject SpawnGenericVFX(GameObject vfx, Vector3 position,
			Quaternion rotation, bool is3dParticles = false)
		{
			// Every spawned effect is parented to the engine and scaled for the screen's aspect
			// ratio.
			GameObject instance = Instantiate(vfx, position, rotation);

			instance.transform.SetParent(transform);
			// For UI effects the requested world position is set again after parenting.
			if (instance.transform.GetType() == typeof(RectTransform))
			{
				instance.transform.position = position;
			}
			ExperienceEngineAspectRatioHandler.ApplyAspectRatioScale(instance.transform, is3dParticles);
			return instance;
		}

		protected GameObject SpawnGenericVFX(GameObject vfx, Vector3 position,
			Quaternion rotation,
			Vector3 scale, bool is3dParticles = false)
		{
			// Same spawn, then a fixed local scale is applied after the aspect-ratio scaling, so
			// the given scale is the one that remains.
			GameObject instance = SpawnGenericVFX(vfx, position, rotation, is3dParticles);
			instance.transform.localScale = scale;

			return instance;
		}

		protected GameObject SpawnVFXAtPlayerImage(int playerNumber, GameObject prefab)
		{
			// Places the prefab on the player's panel image; returns null for an unknown player.
			int player = GetPlayerID(playerNumber);
			if (player == -1)
			{
				return null;
			}
			Transform imageTransform = playerUIs[player - 1].GetPlayerImageTransform();
			GameObject instance = Instantiate(prefab, imageTransform.position, imageTransform.localRotation);
			instance.name = prefab.name;
			instance.transform.SetParent(transform);

			ExperienceEngineAspectRatioHandler.ApplyAspectRatioScale(instance.transform);
			return instance;
		}

		protected void SpawnAdditionalTurnVFX(int playerNumber)
		{
			// Removes itself first, so each subscription made by RollDiceForResult fires only
			// once.
			DidRollDiceForResult -= SpawnAdditionalTurnVFX;

			// The first intensity-1 roll in a turn shows the additional-turn effect, and later
			// ones show the two-sixes effect.
			if (currentPlayerGoodResultDice >= 1)
			{
				SpawnGenericVFX(twoSixesVFX, dice.transform.position, Quaternion.identity);
			}
			else
			{
				activeAdditionalTurnVFX = SpawnGenericVFX(additionalTurnVFX, dice.transform.position, Quaternion.identity);
			}

			currentPlayerGoodResultDice += 1;
		}

		protected void DestroyLoopingParticlesVFX(GameObject vfxGameObject, float delayInSeconds)
		{
			// Stops emission on every particle system under this engine's hierarchy, then destroys
			// the given object after the delay.
			ParticleSystem[] vfxs = GetComponentsInChildren<ParticleSystem>();
			for (int i = 0; i < vfxs.Length; ++i)
			{
				vfxs[i].Stop(true, ParticleSystemStopBehavior.StopEmitting);
			}

			Destroy(vfxGameObject, delayInSeconds);
		}
		#endregion

		private void SetCrownsHotSeatMode()
		{
			// Turns each crown to match its panel image, pairing crownUIs[i] with playerUIs[i].
			for (int i = 0; i < crownUIs.Length; ++i)
			{
				ExperienceEnginePlayerUI playerUI = playerUIs[i];
				Transform imageTransform = playerUI.GetPlayerImageTransform();

				crownUIs[i].transform.localRotation = imageTransform.localRotation;
			}
		}

		protected void VibrateIfLocal(int playerNumber)
		{
			// Vibrates only outside local multiplayer, only for local player number 0, and the
			// strength depends on the in-game sound flag.
			if (LPUnidux.LPStore.State.Choice.CurrentChoice != ChoiceState.Choices.LOCAL_MULTIPLAYER)
			{
				if ((IsLocalPlayer(playerNumber)) && playerNumber == 0)
				{
					if (LPUnidux.LPStore.State.InGameSoundStatus.show)
					{
						Debug.Log("SOUND ON");
                        Vibration.Vibrate(500);
					}
					else if (!LPUnidux.LPStore.State.InGameSoundStatus.show)
					{
						Debug.Log("SOUND OFF");
						Vibration.Vibrate(0);
					}
				}
			}
		}

		protected void TokenSelectionCallback(int playerId, int tokenNumber, int selectedMove)
		{
			if (DidRequestTokenSelection == null)
			{
				Debug.LogWarning("[Warning] [EE] :: Delegate DidRequestTokenSelection has no methods.");
				return;
			}

			// Tokens report their player ID, which is changed to a zero-based player number before
			// being passed on.
			int player = GetPlayerNumber(playerId);
			DidRequestTokenSelection(player, tokenNumber, selectedMove);
		}

		protected void RequestRollCallback(int playerNumber)
		{
			// Dice callbacks already carry the player number, so they are forwarded unchanged.
			if (DidRequestDiceRoll == null)
			{
				Debug.LogWarning("[Warning] [EE] :: Delegate DidRequestDiceRoll has no methods.");
				return;
			}

			DidRequestDiceRoll(playerNumber);
		}

		protected void DidRollDiceCallback(int playerNumber)
		{
			if (DidRollDiceForResult == null)
			{
				Debug.LogWarning("[Warning] [EE] :: Delegate DidRollDiceForResult has no methods.");
				return;
			}
			DidRollDiceForResult(playerNumber);
		}

		protected void DidMoveTokenCallback(int playerNumber, int token, int steps)
		{
			// Raised from token movement-end handlers set up in MoveTokenForward.
			if (DidMoveToken != null)
				DidMoveToken(playerNumber, token, steps);
			
		}

		protected void DidUnlockTokenCallback(int playerNumber, int token)
		{
			if (DidUnlockToken != null) DidUnlockToken(playerNumber, token);
		}

		protected void DidCutTokenCallback(int playerNumber, int token, int otherPlayerNumber, int otherToken)
		{
			if (DidCutToken != null) DidCutToken(playerNumber, token, otherPlayerNumber, otherToken);
		}

		protected void DidStopAutoPlayCallback(int playerNumber)
		{
			if (DidStopAutoPlay != null) DidStopAutoPlay(playerNumber);
		}

		protected void DidSelectEmojiCallback(int playerNumber, EmojiState state)
		{
			if (DidSelectEmoji != null) DidSelectEmoji(playerNumber, state);
		}

		protected void DidAudioStateChangeCallback(int playerNumber, CallStatus status)
		{
			if (DidAudioStateChanged != null) DidAudioStateChanged(playerNumber, status);
		}
		#region API

		public void InitEmptyGameBoard(int orientation, bool isHotSeatMode)
		{
			// Orientation runs first so colors are rotated before UIs are refreshed. Tokens go
			// back to corners but stay visible.
			SetGameBoardOrientation(orientation);
			ResetTokens(false);
			ResetGameSummary();
			SetUIHotSeatMode(isHotSeatMode);
			isHotSeat = isHotSeatMode;
			// Autoplay for player 0 is switched off unless an online resume is pending; before
			// SetPlayers has run, this lookup only logs and returns.
			if (!LPStore.State.GameResumeAndAutoPlayState.ShouldOnlineResume)
			{
				SetAutoPlayInactive(0);
			}
		}

		private void SetGameBoardOrientation(int orientation)
		{
			// Each step of orientation turns the board 90 degrees clockwise about z: orientation 1
			// gives -90 and orientation 2 gives -180.
			gameBoardRef.transform.rotation = Quaternion.AngleAxis(orientation * -90, Vector3.forward);
	        for (int i = 0; i < playerColors.Length; ++i)
	        {
	            playerColors[i] = initPlayerColors[i];
	        }
	        // Colors are restored from the base copy and then cycled by the same orientation, so
	        // the same calls always give the same color order.
	        Utilities.Cycle(playerColors, orientation);

	        InitPlayerElements();
		}

		public void ResetBoard()
		{
			// Tokens are hidden here; SetPlayers and SetTokensInCorner show the ones in play.
			ResetTokens(true);
			ResetCells();
		}


		/// <summary>
		/// Must run before any call that takes a player number. profiles is indexed by zero-based
		/// player number and must hold at least number entries.
		/// </summary>
		public virtual void SetPlayers(int number, PlayerProfile[] profiles, int[] activeCorners = null)
		{
            ResetBoard();
			bool foundEditorPlayers = true;

			int nextPlayerNum = 1;
			// When activeCorners is missing or the wrong length, each panel chooses its own player
			// number; otherwise active panels are numbered 1, 2, 3 in panel order.
			if (activeCorners == null || number != activeCorners.Length)
			{
				Debug.LogWarning("[Warning] [EE] :: SetPlayers :: [activeCorners] parameter is not provided or its length doesn't match the [number] parameter. Default EE corner configuration will be used instead.");
				foundEditorPlayers = false;
			}


			// Rebuilt from scratch on every call, so corners dropped from the previous game no
			// longer map.
			activePlayerIds = new Dictionary<int, int>();
			// for each corner regardless of whether its active, reset its color and then change it if its a real player
			for (int i = 0; i < playerUIs.Length; ++i)
			{
				// Each panel decides from the player count and corners whether it is shown, and
				// the activeInHierarchy check below depends on this.
				playerUIs[i].SetCurrentPlayerState(number, activeCorners);
				if (playerUIs[i].gameObject.activeInHierarchy)
				{
					int currentPlayerNumber = foundEditorPlayers ? nextPlayerNum : playerUIs[i].GetCurrentPlayerNum(number);
					activePlayerIds.Add(currentPlayerNumber, playerUIs[i].GetPlayer());
					nextPlayerNum++;
				}
				else
				{
					// Tokens of inactive corners are hidden; a corner with no tokens is only
					// logged.
					int player = playerUIs[i].GetPlayer();
					if (tokensByPlayer.ContainsKey(player))
					{
						ExperienceEngineToken[] playerTokens = tokensByPlayer[player].ToArray();
						foreach (ExperienceEngineToken token in playerTokens)
						{
							token.Hide();
						}
					}
					else { LudoLogger.KeyNotException(nameof(ExperienceEngine), nameof(SetPlayers), nameof(tokensByPlayer), player.ToString()); }
						
				}
			}


			int computerPlayers = 0;
			int networkedPlayers = 0;
			for (int i = 1; i <= number; ++i)
			{
				// Needs keys 1 through number in activePlayerIds; a missing key makes the indexer
				// throw.
				ExperienceEnginePlayerUI ui = playerUIs[activePlayerIds[i] - 1];
				PlayerProfile profile = profiles[i - 1];

				ui.SetText(profile.name);
				ui.SetProfileImage(profile.profileImage);
				ui.SetPlayerLocalState(profile.isLocalPlayer, profile.isComputerPlayer);
				ui.ResetEmoji();
				// Cache player num so it doesn't change for callback
				int currentPlayerNum = i - 1;

				ExperienceEngineEmojiUI emojiUI = emojiUIs[activePlayerIds[i] - 1];
				emojiUI.ResetPlayEmojiEvent();
				// The lambda captures currentPlayerNum, a per-iteration copy, so each emoji panel
				// reports its own player.
				emojiUI.PlayEmojiEvent += (EmojiState playedEmoji) =>
				{
					DidSelectEmojiCallback(currentPlayerNum, playedEmoji);
				};

				

				// Removing before adding keeps exactly one subscription even though this runs once
				// per player and on every SetPlayers call.
				audioChatController.GetComponent<AudioChatController>().triggerAudioStateChanged -= SetAudioStatus;
				audioChatController.GetComponent<AudioChatController>().triggerAudioStateChanged += SetAudioStatus;
				computerPlayers = profile.isComputerPlayer ? computerPlayers + 1 : computerPlayers;
				networkedPlayers = profile.isNetworkedPlayer ? networkedPlayers + 1 : networkedPlayers;

				// Player 1 takes the signed-in user's picture, and that user's name when it is not
				// empty, in place of the profile values.
				if (i == 1)
				{
					ui.UpdateProfileImage(FacebookLoginHandler.GetInstance().FetchUserInfoFromFB().ProfilePic);
					if(FacebookLoginHandler.GetInstance().FetchUserInfoFromFB().Name != string.Empty)
                    {
						string localName = FacebookLoginHandler.GetInstance().FetchUserInfoFromFB().Name;
						ui.SetText(Utilities.FormattedAudioChatName(localName,true));
                    }
				}
			}

			// stores the active player profiles for easy access
			activePlayerProfiles = profiles;

			// Runs after the loop, when the computer and networked counts are complete.
			InitGameTypeDataAndUI(computerPlayers, networkedPlayers);
		}

		private void SetAudioStatus(CallStatus status)
		{
			// Audio state changes are always reported for player number 0.
			DidAudioStateChangeCallback(0, status);
		}

		/// <summary>
		/// sets current spots in the specified corner
		/// </summary>
		/// <param name="playerNumber">corner index</param>
		public void SetTokensInCorner(int playerNumber, int numberOfTokens)
		{
			// Tokens with an ID above numberOfTokens are hidden and the rest are shown and sent
			// back to the corner; with numberOfTokens 2, IDs 1 and 2 stay and higher IDs are
			// hidden.
			int player = GetPlayerID(playerNumber);
			if (player == -1)
			{
				return;
			}

			List<ExperienceEngineToken> tokens = tokensByPlayer[player];

			// hide tokens not being used in this match
			foreach (ExperienceEngineToken token in tokens)
			{
				int tokenID = token.GetTokenID();
				if (tokenID > numberOfTokens)
				{
					token.Hide();
				}
				// unhide tokens being used this match
				if (tokenID <= numberOfTokens)
				{
					token.Unhide();
					// reset posiions of actual tokens in the active board state
					token.ResetToCorner();
				}
			}
		}

		public void SetFirstTurn(int playerNumber)
		{
		}

		public void SetCurrentTurn(int playerNumber)
		{
		}


		public void DisplayPlayerTimer()
		{
			// Shows the shared timer as it is; SetPlayerActive moves it and recolors it.
			timer.Show();
		}

		public void SetPlayerActive(int playerNumber)
		{
			int playerId = GetPlayerID(playerNumber);
			if (playerId == -1)
			{
				return;
			}

			// While the sequencer plays, the same call is queued for the end of the sequence; the
			// handler list is cleared after it fires, so each deferred call runs once.
			if (vfxSequencer.IsCurrentlyPlaying())
			{
			    vfxSequencer.EndOfVFXSequence += () =>
			    {
			        SetPlayerActive(playerNumber);
			    };
			    return;
			}

			Color playerColor = playerColors[playerId - 1];
			// for smooth transition from hotseat to online
			dice.MoveToPlayer(playerId - 1, isHotSeat);
			dice.ResetState();

			// When the dice are fading out, the timer waits for the fade to end before it moves,
			// so it does not appear at the new player early.
			if (dice.IsFadingOut())
			{
				dice.EndOfFadeOutEvent += () =>
				{
					timer.MoveToPlayer(playerId - 1, isHotSeat);
					timer.UpdatePlayerColor(playerColor);
				};
			}
			else
			{
				timer.MoveToPlayer(playerId - 1, isHotSeat);
				timer.UpdatePlayerColor(playerColor);
			}

			ExperienceEnginePlayerUI playerUI = playerUIs[playerId - 1];
			playerUI.SetPlayerActiveState(true, false);

			// The turn effect, if one exists, is re-parented, scaled and fitted to the new active
			// panel.
			if (activePlayerVFX != null)
			{
				activePlayerVFX.transform.SetParent(transform);
				ExperienceEngineAspectRatioHandler.ApplyAspectRatioScale(activePlayerVFX.transform);

				VFXPlayerTurn turn = activePlayerVFX.GetComponent<VFXPlayerTurn>();
				if (turn != null)
				{
					turn.AdjustToPlayerUI(playerUI, playerColor, isHotSeat);
				}
			}

			VibrateIfLocal(playerNumber);
		}

		public void SetPlayerInactive(int playerNumber)
		{
			int playerId = GetPlayerID(playerNumber);
			if (playerId == -1)
			{
				return;
			}

			// Deferred in the same way as SetPlayerActive, so activate and deactivate calls run in
			// their original order after a sequence.
			if (vfxSequencer.IsCurrentlyPlaying())
			{
			    vfxSequencer.EndOfVFXSequence += () =>
			    {
			        SetPlayerInactive(playerNumber);
			    };
			    return;
			}

			ExperienceEnginePlayerUI playerUI = playerUIs[playerId - 1];
			playerUI.SetPlayerActiveState(false, false);
			dice.Hide();

			if (activeAdditionalTurnVFX != null)
			{
				// The additional-turn effect stops emitting and is destroyed 8 seconds later.
				DestroyLoopingParticlesVFX(activeAdditionalTurnVFX, 8f);
			}

			currentPlayerGoodResultDice = 0;
		}

		public void DestroyActivePlayerVFX()
		{
			if (activePlayerVFX != null)
            {
				Destroy(activePlayerVFX);
            }
		}

		public void RequestDiceRoll(int playerNumber)
		{
			int playerId = GetPlayerID(playerNumber);
			if (playerId == -1)
			{
				return;
			}
			if (vfxSequencer.IsCurrentlyPlaying())
			{
				vfxSequencer.EndOfVFXSequence += () =>
				{
					RequestDiceRoll(playerNumber);
				};
				return;
			}
			// The panel's second flag is true while a roll is awaited and false again once the
			// result roll starts.
			ExperienceEnginePlayerUI playerUI = playerUIs[playerId - 1];
			playerUI.SetPlayerActiveState(true, true);
			dice.ResetState();

			dice.RequestRoll(playerNumber, IsLocalPlayer(playerNumber));

			VibrateIfLocal(playerNumber);

			// Lets the following RollDiceForResult proceed without requesting a roll by itself.
			isRequestingRoll = true;
		}

		public void RollDiceForResult(int playerNumber, int result, int intensity)
		{
			int playerId = GetPlayerID(playerNumber);
			if (playerId == -1)
			{
				return;
			}

			if (vfxSequencer.IsCurrentlyPlaying())
			{
				vfxSequencer.EndOfVFXSequence += () =>
				{
					RollDiceForResult(playerNumber, result, intensity);
				};
				return;
			}

			// Without a prior request, the request is made now and the result roll is retried one
			// frame later; by then the flag is set, so the retry goes through.
			if (!isRequestingRoll)
			{
				Debug.LogWarning("[Warning] [EE] :: [RequestDiceRoll] should be called before [RollDiceForResult] even for computer players.");
				RequestDiceRoll(playerNumber);
				StartCoroutine(DelayRollDiceForResult(playerNumber, result, intensity));
				return;
			}

			isRequestingRoll = false;

			ExperienceEnginePlayerUI playerUI = playerUIs[playerId - 1];
			playerUI.SetPlayerActiveState(true, false);

			dice.SetRolling(true, result, intensity);

			// Intensity 1 attaches the one-shot extra-turn effect, which plays when the dice
			// report their finished roll.
			if (intensity == 1)
			{
				DidRollDiceForResult += SpawnAdditionalTurnVFX;
			}
		}

		public void SetTokenUnlockable(int playerNumber, int token)
		{
			SetTokenUnlockableState(playerNumber, token, true);
		}

		public void ResetTokenUnlockable(int playerNumber, int token)
		{
			SetTokenUnlockableState(playerNumber, token, false);
		}

		public void SetTokenMovable(int playerNumber, int token)
		{
			SetTokenMovableState(playerNumber, token, true);
		}

		public void ResetTokenMovable(int playerNumber, int token)
		{
			SetTokenMovableState(playerNumber, token, false);
		}


		public void RequestTokenSelection(int playerNumber, int[][] availableMoves)
		{
			int player = GetPlayerID(playerNumber);
			if (player == -1)
			{
				return;
			}
			// availableMoves is indexed by token index; processing stops at the first index with
			// no token, and empty move lists are skipped.
			for (int i = 0; i < availableMoves.Length; ++i)
			{
				if (!ValidTokenIndex(player, i))
				{
					return;
				}

				if (availableMoves[i].Length == 0)
				{
					continue;
				}

				tokensByPlayer[player][i].SetAvailableMoves(availableMoves[i]);
				}

			VibrateIfLocal(playerNumber);
		}

		public void UnlockTokenToDoorstep(int playerNumber, int tokenIndex, bool instantMove = false)
		{
			int player = GetPlayerID(playerNumber);

			if (player == -1)
			{
				return;
			}

			if (!ValidTokenIndex(player, tokenIndex))
			{
				return;
			}

			ExperienceEngineCell startCell = GetPlayerStartCell(player);

			ExperienceEngineToken token = tokensByPlayer[player][tokenIndex];
			// Relative position 1 is the start cell, matching GetCellIndexFromRelativeTokenPos.
			token.MoveToCell(startCell, instantMove, 1);

			// The previous cell is null because a corner has no registry entry.
			HandleMultiTokenInCell(token, null, startCell);
			// A new handler is attached on each call; it reports the unlock once the token lands.
			token.EndOfMovementEvent += (ExperienceEngineCell cell) =>
			{
				DidUnlockTokenCallback(playerNumber, tokenIndex);
			};
		}

		public void MoveTokenForward(int playerNumber, int token, int steps)
		{
			int player = GetPlayerID(playerNumber);
			if (player == -1)
			    return;
			    
			if (!ValidTokenIndex(player, token))
			{
				return;
			}
			
			ExperienceEngineToken etoken = tokensByPlayer[player][token];
			
			// The path comes from the token's position before the move, and the token is then
			// given its new relative position of current plus steps.
			ExperienceEngineCell[] cellPath = GetTokenPathCells(player, etoken, steps);
			
			int currentTokenPosition = etoken.GetRelativePosition();
			ExperienceEngineCell currentTokenCell = GetCellFromRelativePos(player, currentTokenPosition, token);
			
			ExperienceEngineCell targetCell = cellPath.Last();
			etoken.MoveAlongPath(cellPath, currentTokenPosition + steps);
			if (LPStore.State.Mode.CurrentMode == ModesState.Modes.SHORT)
			{
				// In short mode the token must be the short-mode token type for this cast to
				// succeed.
				ExperienceEngineTokenShortLudo token2 = (ExperienceEngineTokenShortLudo)tokensByPlayer[player][token];
				token2.EmitTrail(steps); //sending steps to get in range of spacing for vfx
			}

			// Stack bookkeeping happens now, while the arrival-side stacking waits for the end of
			// the movement.
			HandleMultiTokenInCell(etoken, currentTokenCell, targetCell);

			etoken.EndOfMovementEvent += (ExperienceEngineCell cell) =>
			{
				DidMoveTokenCallback(playerNumber, token, steps);
			};

			// A token leaving its corner has no current cell, so the earlier direction is kept.
			if (currentTokenCell != null && targetCell != null)
			{
				lastTokenMovementDirection = new Vector2(
					targetCell.transform.position.x - currentTokenCell.transform.position.x,
					targetCell.transform.position.y - currentTokenCell.transform.position.y
				);
			}
		}

		public virtual void MoveTokenImmediate(int playerNumber, int token, int steps)
		{
			int player = GetPlayerID(playerNumber);
			if (player == -1)
			{
				return;
			}

			if (!ValidTokenIndex(player, token))
			{
				return;
			}
            ExperienceEngineToken etoken = tokensByPlayer[player][token];

			int currentTokenPosition = etoken.GetRelativePosition();
			ExperienceEngineCell currentTokenCell = GetCellFromRelativePos(player, currentTokenPosition, token);
			// A target position of 0 or -1 gives no cell; the registry is still updated for the
			// cell being left, but the token is not moved.
			ExperienceEngineCell targetCell = GetCellFromRelativePos(player, currentTokenPosition + steps, token);

			HandleMultiTokenInCell(etoken, currentTokenCell, targetCell);
			if (targetCell != null)
			{
				etoken.MoveToCell(targetCell, true, currentTokenPosition + steps);
			}
		}

		public void TokenEnteredSafeZone(int playerNumber, int token)
		{
			int player = GetPlayerID(playerNumber);
			if (player == -1)
			{
				return;
			}

			if (!ValidTokenIndex(player, token))
			{
				return;
			}
			// The false argument is passed through to the token's safe-zone effect unchanged.
			tokensByPlayer[player][token].ShowSafeVFX(false);
		}

		public void TokenLeftSafeZone(int playerNumber, int token)
		{
			int player = GetPlayerID(playerNumber);
			if (player == -1)
			{
				return;
			}

			if (!ValidTokenIndex(player, token))
			{
				return;
			}
			tokensByPlayer[player][token].ShowUnsafeVFX();
		}

		public void SetPlayerTimer(int playerNumber, int totalTime, int timeLeft)
		{
			// use this to disable the timer
			if (LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn && timer.gameObject.activeSelf) {
				// While autoplay is on, the timer object is switched off, but its time is still
				// updated below.
				timer.gameObject.SetActive(false);

			}
			
			// Updated before the player check, so the timer changes even for an unknown player
			// number.
			timer.UpdateTime(timeLeft, totalTime);

			int player = GetPlayerID(playerNumber);
			if (player == -1)
			{
				return;
			}

			var autoPlaying = LPUnidux.LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn;
			// The time-out effect spawns once, when a local non-autoplay player reaches one second
			// or less. It can spawn again only after the stored effect is destroyed, because a
			// destroyed Unity object compares equal to null.
			if (IsLocalPlayer(playerNumber) && timeLeft <= 1 && activeTimeOutVFX == null && !autoPlaying)
			{
				timer.gameObject.SetActive(false);
				activeTimeOutVFX = SpawnGenericVFX(timeOutVFX, timer.transform.position, timer.transform.rotation);
				ExperienceEnginePlayerElement element = activeTimeOutVFX.GetComponent<ExperienceEnginePlayerElement>();
				if (element != null)
				{
					Color playerColor = playerColors[player - 1];
					element.UpdateColor(playerColor);
				}
			}
		}

		public void ResetPlayerTimer(int playerNumber)
		{
			int player = GetPlayerID(playerNumber);
			if (player == -1)
			{
				return;
			}

			// Fills the timer to 60 of 60 whatever the player's real time limit is.
			timer.UpdateTime(60, 60);
		}

		public void OnGameOver()
		{
		}

		public virtual void ShowGameSummaryEditor(int winnerPlayerNumber)
		{
			// Shows the summary with an empty end callback.
			ShowGameSummary(winnerPlayerNumber, () =>
			{
			});
		}

		private void ResetDicePosition()
        {
			Dice3D.transform.position = DiceConstPos;
        }

		public virtual void ShowGameSummary(int winnerPlayerNumber, Action endCallback)
		{
			// The dice go back to their start position before the summary, even when the winner
			// turns out to be unknown.
			ResetDicePosition();
			int player = GetPlayerID(winnerPlayerNumber);

			if (player == -1)
            {
				return;
            }

			Quaternion quat;
			// In local multiplayer, winner numbers 1 and 2 turn the banner 180 degrees; every
			// other case uses no rotation.
			if ((winnerPlayerNumber == 1 || winnerPlayerNumber == 2) && LPUnidux.LPState.Choice.CurrentChoice == ChoiceState.Choices.LOCAL_MULTIPLAYER)
			{
				quat = Quaternion.Euler(0, 0, 180);
			}
			else
			{
				quat = Quaternion.identity;
			}

			if (IsLocalPlayer(winnerPlayerNumber))
			{
				if (LPUnidux.LPState.Choice.CurrentChoice == ChoiceState.Choices.LOCAL_MULTIPLAYER)
				{
					activeWinnerOrLoserVFX = Instantiate(yahtzeeText, Vector3.zero, quat);
					VFXYahtzeeText vfx = activeWinnerOrLoserVFX.GetComponent<VFXYahtzeeText>();
					// Worked case: winnerPlayerNumber 0 formats the default text as "Player 1
					// wins!".
					vfx.SetValues(string.Format(localWinnerText, winnerPlayerNumber + 1), true);
				}
				else
				{
					activeWinnerOrLoserVFX = Instantiate(yahtzeeText, Vector3.zero, quat);
					VFXYahtzeeText vfx = activeWinnerOrLoserVFX.GetComponent<VFXYahtzeeText>();
					vfx.SetValues(onlineWinnerText, true);
				}
				
			}
			else
			{
				// A winner who is not a local human player shows the runner-up banner with the
				// false flag.
				activeWinnerOrLoserVFX = Instantiate(yahtzeeText, Vector3.zero, quat);
				VFXYahtzeeText vfx = activeWinnerOrLoserVFX.GetComponent<VFXYahtzeeText>();
				vfx.SetValues(runnerUpText, false);
			}

			activeWinnerOrLoserVFX.transform.SetParent(transform);
			ExperienceEngineAspectRatioHandler.ApplyAspectRatioScale(activeWinnerOrLoserVFX.transform);

			if (LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.ONLINE_MULTIPLAYER)
			{
				Debug.LogError("++++++++self status" + AudioChatManager.GetAudioStatusForPlayer(0));
				Debug.LogError("++++++++opponent status" + AudioChatManager.GetAudioStatusForPlayer(1));

				// In online play, the summary-specific hiding is used only when both player 0 and
				// player 1 are unmuted.
				if (AudioChatManager.GetAudioStatusForPlayer(0) == CallStatus.UnMute && AudioChatManager.GetAudioStatusForPlayer(1) == CallStatus.UnMute)
				{
					AudioActionDispatcher.HideAudioChatItemsForGameSummary();
				}
				else
				{
					AudioActionDispatcher.HideAudioChatItems();
				}
			}
			else
			{
				AudioActionDispatcher.HideAudioChatItems();
			}
			
			chatParent.gameObject.SetActive(false);
		}

		public void ResetGameSummary()
		{
			if (activeWinnerOrLoserVFX == null)
			{
				return;
			}

			Destroy(activeWinnerOrLoserVFX);
		}

		public void SetPlayerEmoji(int playerNumber, EmojiState emojiState)
		{
			// Values outside the enum are ignored before any player lookup.
			if (!System.Enum.IsDefined(typeof(EmojiState), emojiState))
			{
				return;
			}

			int player = GetPlayerID(playerNumber);
			if (player == -1)
			{
				return;
			}

			ExperienceEnginePlayerUI playerUI = playerUIs[player - 1];
			playerUI.ShowEmoji(emojiState);
		}

		public void UpdateAudioState(int playerNumber, CallStatus status)
		{
			// Pushes a call event for the player into the audio handler's observer, always with
			// excellent quality.
			audioChatController.GetComponent<AudioChatController>()._audioChatHandler.GetOtherUserCallEventObserver().OnNext(new CallEvent(playerNumber, status, CallQuality.Excellent));
		}

		public void SetPlayerColors(Color[] colors)
		{
			// Replaces the array rather than copying it, so later changes to the caller's array
			// show through; elements are recolored right away.
			playerColors = colors;
			InitPlayerElements();
		}

		/// <summary>
		/// Sets the crown for top player, recieving the exact players that happen to be in the current game session
		/// </summary>
		/// <param name="playerNumbers">Player numbers active to get the crown active in game.</param>
		public void SetCrownForTopPlayer(int[] playerNumbers)
		{
			// proccess: get all the prev values if any and set them crowns to inactive
			currentToppers = playerNumbers.ToList();

			// Worked case: previous toppers [0, 2] and current [2, 3] leave [0] after Except, so
			// only player 0's crown is switched off.
			if (prevToppers.Count != 0)
			{

				prevToppers = prevToppers.Except(currentToppers).ToList();
				/* remove from prev, new elements from the current one */

				foreach (int previouslyTopper in prevToppers)
				{
					int player = GetPlayerID(previouslyTopper);
					if (player == -1)
					{
						continue;
					}
					// crownUIs must have been built by InitCrowns before this runs.
					crownUIs[player - 1].SetActive(false);
				}
			}

			for (int i = 0; i < playerNumbers.Length; ++i)
			{
				int player = GetPlayerID(playerNumbers[i]);
				if (player == -1)
				{
					continue;
				}

				// Crowns that are already showing are left alone, so their state is not reset.
				if (!crownUIs[player - 1].activeSelf)
				{
					crownUIs[player - 1].SetActive(true);
				}
			}

			// The full current list is stored as the base for the next call.
			prevToppers = playerNumbers.ToList();

		}

		public void SetGemAmount(int amount)
		{
			// Gem and reward panels are optional in the scene; calls do nothing without them.
			if (gemsUI != null)
			{
				gemsUI.SetGemCount(amount);
			}
		}

		public void SetRewardsAmount(int[] amounts)
		{
			if (rewardsUI != null)
			{
				rewardsUI.SetRewardAmounts(amounts);
			}
		}


		public void SetAutoPlayActive(int playerNumber)
		{
			int player = GetPlayerID(playerNumber);
			if (player == -1)
			{
				return;
			}

			ExperienceEnginePlayerUI playerUI = playerUIs[player - 1];

			playerUI.SetAutoPlayState(true);
			// Each activation adds one more stop handler, and each reports the stop for this
			// player number.
			playerUI.StopAutoPlayEvent += () =>
			{
				DidStopAutoPlayCallback(playerNumber);
			};
		}

		public void SetAutoPlayInactive(int playerNumber)
		{
			int player = GetPlayerID(playerNumber);
			if (player == -1)
			{
				return;
			}

			ExperienceEnginePlayerUI playerUI = playerUIs[player - 1];
            playerUI.SetAutoPlayState(false);
		}

		// Needed public functions for entering and exiting the transitions
		public static void ShowGameScreenWithInTransition()
		{
			// Uses the static prefab loaded in Start, so some engine must have started first.
			Instantiate(inTransitionVFX, Vector3.zero, Quaternion.identity);
		}

		public static void HideGameScreenWithOutTransition()
		{
			Instantiate(outTransitionVFX, Vector3.zero, Quaternion.identity);
		}
		#endregion


		#region unity bridge functions
		public Color GetPlayerColor(int playerNumber)
		{
			// Returns the default color, not an exception, for an unknown player.
			int player = GetPlayerID(playerNumber);
			if (player == -1)
			{
				return default(Color);
			}
			return playerColors[player - 1];
		}

		/// <summary>
		/// For reload function
		/// </summary>
		public void SetImageURL(List<string> url, List<int> ImageURlSequence, List<string> PlayersName)
		{
			// Finds and sorts panels again by player ID instead of using the cached array; lists
			// are indexed by client index from the server-to-client mapping.
			ExperienceEnginePlayerUI[] playerUIs = FindObjectsOfType<ExperienceEnginePlayerUI>();
			ExperienceEnginePlayerUI[] playerUI = playerUIs.OrderBy(player => player.GetPlayer()).ToArray();

			PlayerIDMapping mapPlayerId = new PlayerIDMapping();
			mapPlayerId.GetMapping();

			for (int x = 0; x < url.Count; x++)
			{
				int index_player = mapPlayerId.GetClientFromServerPlayerID(ImageURlSequence[x]);
				int server_index = ImageURlSequence[x];
				bool isSelf = mapPlayerId.GetPlayerIdentity(ImageURlSequence[x]);

				// On a rematch, client index 1 reuses the stored opponent picture and name and
				// does not download again.
				if (LPUnidux.LPState.rematchState.isRematch && (index_player == 1))
				{
					playerUI[index_player].SetProfileImage(FacebookLoginHandler.GetInstance().GetGlobalOnlineOpponentProfilePicHolder());
					playerUI[index_player].SetText(Utilities.FormattedAudioChatName(FacebookLoginHandler.GetInstance().GetGlobalOnlineOpponentName(), false));
				}
				else
				{
					if (!string.IsNullOrEmpty(url[x]))
					{
						if (!isSelf || index_player == 0)
						{
							// A non-empty URL that fails the validity check gets the default
							// sprite texture for both the panel and the audio chat.
							if (!Utilities.CheckValidUrl(url[x]))
							{
								Texture2D singleProfileTexture = UISpriteProvider.GetInstance().GetSpriteForName(string.Empty).texture;
								playerUI[index_player].SetProfileImage(singleProfileTexture);
								AudioChatManager.SetPlayerImages(singleProfileTexture, server_index);
							}
							else
							{
								// The download runs asynchronously; the name below is set right
								// away, and the picture arrives in the response handler.
								new HTTPRequest(new Uri(url[x]), (request, response) =>
								{
									if (response != null)
									{
										try
										{
											// LoadImage resizes the texture to the decoded image,
											// so the 128 by 128 size is only the starting size;
											// any exception while loading falls back to the
											// default sprite texture.
											Texture2D CurrentUnityToCheckIfConversionPossible = new Texture2D(128, 128);
											CurrentUnityToCheckIfConversionPossible.LoadImage(response.Data);
											playerUI[index_player].SetProfileImage(CurrentUnityToCheckIfConversionPossible);
											AudioChatManager.SetPlayerImages(CurrentUnityToCheckIfConversionPossible, server_index);
										}
										catch (Exception)
										{
											Texture2D CurrentUnityToCheckIfConversionPossible = UISpriteProvider.GetInstance().GetSpriteForName(string.Empty).texture;
											playerUI[index_player].SetProfileImage(CurrentUnityToCheckIfConversionPossible);
											AudioChatManager.SetPlayerImages(CurrentUnityToCheckIfConversionPossible, server_index);
										}
									}
								}).Send();

								// Index 0 is formatted with the true flag, other indexes with
								// false; only non-zero indexes also store the opponent name.
								if (index_player != 0)
								{
									playerUI[index_player].SetText(Utilities.FormattedAudioChatName(PlayersName[x], false));
									PlayerAbuseClickHandler.SetPlayerName(server_index, Utilities.FormattedAudioChatName(PlayersName[x], false));
									FacebookLoginHandler.GetInstance().SetGlobalOnlineOpponentName(PlayersName[x]);
								}
								else
								{
									playerUI[index_player].SetText(Utilities.FormattedAudioChatName(PlayersName[x],true));
									PlayerAbuseClickHandler.SetPlayerName(server_index, Utilities.FormattedAudioChatName(PlayersName[x], true));
								}
							}
						
						}
						else if (index_player != 0)
						{
							// Here the name is set at once and the picture comes through
							// BotProfileHandler's callback, which checks that the panel index is
							// still in range.
							PlayerAbuseClickHandler.SetPlayerName(server_index, Utilities.FormattedAudioChatName(PlayersName[x], false));
							playerUI[index_player].SetText(Utilities.FormattedAudioChatName(PlayersName[x], false));
							FacebookLoginHandler.GetInstance().SetGlobalOnlineOpponentName(PlayersName[x]);

							BotProfileHandler botProfileHandler = BotProfileHandler.GetInstance();
							botProfileHandler.GetPicForBotProfile(url[x], (botProfilePic) =>
							{
								if (playerUI.Length > index_player)
								{
									playerUI[index_player].SetProfileImage(botProfilePic);
									AudioChatManager.SetPlayerImages(botProfilePic, server_index);
								}
 
							});
						}
					}
				}

			}
		}

        public void HideAudioChatItems()
        {
            Debug.Log("disabling audio elements because it is hotseat mode");
		chatParent.gameObject.SetActive(false);
		// Marks audio chat as unavailable so later chat starts are skipped, and shows every avatar
		// border instead.
		isAudioChatValid = false;

			for (int i = 0; i < playerAvatarBorders.Length; i++) {
				playerAvatarBorders[i].SetActive(true);
			}
			if( LPUnidux.LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.LOCAL_MULTIPLAYER)
			{
				logoHeader.SetActive(false);
	        }
        }

		public void StartChat(List<string> AllMMID, PlayerIDMapping playerIDMapping, Dictionary<int,int> PlayerStatus, bool isAnyRealPlayerExceptMe)
		{
			// Opens the chat panel and starts the call only while audio chat has not been switched
			// off.
			if (isAudioChatValid)
			{
				chatParent.gameObject.SetActive(true);
				audioChatController.gameObject.GetComponent<AudioChatController>().StartCall(playerIDMapping, AllMMID, PlayerStatus, isAnyRealPlayerExceptMe);
			}
		}

		public void StartChatForRematch(List<string> AllMMID, PlayerIDMapping playerIDMapping, Dictionary<int, int> PlayerStatus, bool isAnyRealPlayerExceptMe)
		{
			if (isAudioChatValid)
			{
				chatParent.gameObject.SetActive(true);
				audioChatController.gameObject.GetComponent<AudioChatController>().StartCallForRematch(playerIDMapping, AllMMID, PlayerStatus, isAnyRealPlayerExceptMe);
			}
		}
		#endregion


		#region vfxsequencer class

		/// <summary>
		/// Runs groups of effect calls one priority at a time, lowest priority value first, and
		/// holds each group for its longest duration or until VfxDoneCallback clears a wait. The
		/// engine checks IsCurrentlyPlaying and defers API calls to EndOfVFXSequence.
		/// </summary>
		protected class VFXSequencer
		{
			/// <summary>
			/// One queued effect call with its hold time; QueueVFX always sets the flag false, and
			/// waiting for a callback is tracked per priority in waitForCallbackByPriority.
			/// </summary>
			private struct BlockerVFX
			{
				public float duration;
				public bool shouldWaitForCallback;
				public Action ApiCall;

				public BlockerVFX(float vfxDuration, bool waitForCallback, Action action)
				{
					duration = vfxDuration;
					shouldWaitForCallback = waitForCallback;
					ApiCall = action;
				}
			}

			public delegate void GenericCallback();

			/// <summary>
			/// One-shot: handlers run when the sequence ends and then are all removed.
			/// </summary>
			public event GenericCallback EndOfVFXSequence;

			private bool isPlaying;
			private bool isWaiting;
			private float startTime;
			private float currentTargetDuration;
			private int currentIndex;
			private int currentPriority;
			private int[] priorityList;
			private Dictionary<int, List<BlockerVFX>> vfxCallsByPriority = new Dictionary<int, List<BlockerVFX>>();
			private Dictionary<int, bool> waitForCallbackByPriority = new Dictionary<int, bool>();

			private void TriggerEndOfVFXSequenceEvent() {
				if (EndOfVFXSequence != null) {
					EndOfVFXSequence();
					// Clearing after the invoke makes each deferred engine call run exactly once.
					EndOfVFXSequence = null;
				}
			}

			private void PlayPriority(int priority)
			{
				// A priority that was never queued does nothing and leaves the timing state
				// unchanged.
				if (!vfxCallsByPriority.ContainsKey(priority))
				{
					return;
				}

				// Every call at the priority runs now, in queue order, and the group holds for the
				// longest duration: durations 0.5 and 1.2 hold for 1.2 seconds.
				BlockerVFX[] vfxArray = vfxCallsByPriority[priority].ToArray();
				float maxDuration = 0f;
				for (int i = 0; i < vfxArray.Length; ++i)
				{
					BlockerVFX vfx = vfxArray[i];
					if (maxDuration < vfx.duration) {
						maxDuration = vfx.duration;
					}
					vfx.ApiCall();
				}

				// The list is cleared after running, so Update moves on unless new calls arrive at
				// this priority meanwhile.
				vfxCallsByPriority[priority].Clear();

				isWaiting = true;
				startTime = Time.time;
				currentTargetDuration = maxDuration;
			}

			private void PlayNextPriority()
			{
				// When no queued calls remain, the sequence ends only if the next integer after
				// the current priority has no bucket; otherwise that empty bucket is played.
				currentPriority = GetHighestPriorityWithQueuedVFX();
				if (!vfxCallsByPriority.ContainsKey(currentPriority))
				{
					isPlaying = false;
					TriggerEndOfVFXSequenceEvent();
					return;
				}

				PlayPriority(currentPriority);
			}

			private void CheckElapsedTime()
			{
				float elapsedTime = Time.time - startTime;

				if (elapsedTime >= currentTargetDuration)
				{
					isWaiting = false;
				}
			}

			private int GetHighestPriorityWithQueuedVFX()
			{
				// priorityList is sorted ascending, so the first priority with queued calls is the
				// lowest value: with calls at 0 and 2, 0 is returned.
				foreach (int priority in priorityList)
				{
					
					if (vfxCallsByPriority[priority].Count > 0)
					{
						return priority;
					}
				}

				return currentPriority + 1;
			}
			#region public methods
			public void Destroy()
			{
				EndOfVFXSequence = null;
			}

			public bool IsCurrentlyPlaying()
			{
				return isPlaying;
			}

			public void QueueVFX(int priority, float duration, Action vfxCall)
			{
				if (!vfxCallsByPriority.ContainsKey(priority))
				{
					vfxCallsByPriority.Add(priority, new List<BlockerVFX>());
				}

				// The new call waits in its priority bucket; playback starts only when nothing is
				// playing.
				vfxCallsByPriority[priority].Add(new BlockerVFX(duration, false, vfxCall));

				// reorder priority list
				priorityList = vfxCallsByPriority.Keys.ToArray();
				// The order is rebuilt on every queue so new priorities take their sorted place.
				Array.Sort(priorityList);

				// start play
				if (!isPlaying)
				{
					// Play runs the first group's calls before isPlaying is set, so engine calls
					// made inside them are not deferred.
					Play();
				}
			}

			public void QueueVFXWithCallback(int priority, Action vfxCall)
			{
				// Marks the priority as waiting for VfxDoneCallback; the duration is 0, so only
				// the callback holds the group.
				if (!waitForCallbackByPriority.ContainsKey(priority))
				{
					waitForCallbackByPriority.Add(priority, true);
				}
				else
				{
					waitForCallbackByPriority[priority] = true;
				}

				QueueVFX(priority, 0f, vfxCall);
			}

			public void Play()
			{
				// With nothing queued the method returns, so a public caller must queue something
				// first.
				if (priorityList.Length <= 0)
				{
					return;
				}
				currentIndex = 0;
				currentPriority = priorityList[currentIndex];
				PlayPriority(currentPriority);
				isPlaying = true;
			}

			public void Update()
			{
				if (isPlaying)
				{
					// A priority still waiting for its callback counts as playing, whatever time
					// has passed.
					bool vfxPlaying = waitForCallbackByPriority.ContainsKey(currentPriority) ? waitForCallbackByPriority[currentPriority] : false;
					if (!isWaiting && !vfxPlaying)
					{
						// should we play the next step?
						if (vfxCallsByPriority[currentPriority].Count > 0)
						{
							// Calls queued at the current priority while it played run as another
							// group before lower-priority ones.
							PlayPriority(currentPriority);
						}
						else {
							PlayNextPriority();
						}
					}
					else
					{
						// Elapsed time is only checked here, so the time hold ends on the frame
						// after its duration runs out.
						CheckElapsedTime();
					}
				}
			}

			public void VfxDoneCallback(int priority)
			{
				// The indexer also adds the priority if it was never queued with a callback.
				waitForCallbackByPriority[priority] = false;
			}
			#endregion
		}
		#endregion
	}
}
