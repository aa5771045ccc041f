/*
 * Runs one player's panel on the board. Awake gathers the emoji and animator children, checks the
 * references it needs, sets the flag UV offset, and records the starting rotation and scale that
 * SetHotSeatMode(false) restores. Callers then push state: SetPlayerGameTypeState stores the
 * hot-seat and online flags, SetPlayerLocalState stores whether the player is local, and
 * SetPlayerActiveState tests those stored flags against each element's filter flags to show or
 * hide it, so the first two must run before the third. SetCurrentPlayerState and SetMaxPlayerCount
 * work on playerCountStates, which is indexed by player count minus two. While auto-play is on, a
 * click that no overlay blocks raises StopAutoPlayEvent once.
 */
namespace EE {
    using UnityEngine;
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using UniRx;

    /// <summary>
    /// Unity adds an ExperienceEnginePlayerElement alongside this component; Awake reads it and
    /// GetPlayer forwards to it.
    /// </summary>
    [RequireComponent(typeof(ExperienceEnginePlayerElement))]

    /// <summary>
    /// Controls the UI of the player storing the player color and name,
    /// where to display the player name, flag, player image and player piece at UI
    /// show and hide the ribbon and image,how the ui rotate in different cases .
    /// </summary>
    public class ExperienceEnginePlayerUI : MonoBehaviour {

        #region Events

        /// <summary>
        /// Update clears all subscribers after the event fires, so a listener must subscribe again
        /// for each auto-play session.
        /// </summary>
        public delegate void StopAutoPlayCallback();
        public event StopAutoPlayCallback StopAutoPlayEvent;

        #endregion

        /// <summary>
        /// corner id that player belongs
        /// 0 - top left
        /// 1 - top right
        /// 2 - bottom right
        /// 3 - bottom left
        /// </summary>
        [SerializeField]
        int playerCornerId;

        [SerializeField]
        Transform playerImageTransform;
        [SerializeField]
        Transform playerNameTransform;
        [SerializeField]
        RectTransform playerNameText;
        /// <summary>
        /// When true, hot-seat rotation goes only to the image and name transforms and the root
        /// transform's rotation and scale stay as they are; when false, the root takes both.
        /// </summary>
        [SerializeField]
        bool usePlayerImageAndNameTransforms;
        [SerializeField]
        SpriteRenderer flagSpriteRenderer;
        [SerializeField]
        SpriteRenderer profileImageRenderer;
        [SerializeField]
        GameObject autoPlayUI;
        /// <summary>
        /// Used only when usePlayerImageAndNameTransforms is false, because only then is the root
        /// scale changed.
        /// </summary>
        [SerializeField]
        Vector3 hotSeatScale = new Vector3(1.0f, 1.0f, 1.0f);
        [SerializeField]
        Vector3 hotSeatRotation;
        /// <summary>
        /// This field and hotseatPlayerNamePosition apply only to flipped panels entering hot-seat
        /// mode.
        /// </summary>
        [SerializeField]
        Vector3 boxHolderScale;
        [SerializeField]
        Vector3 hotseatPlayerNamePosition;
        /// <summary>
        /// Replaces the name position in vs-computer games. It is applied after the hot-seat
        /// position, so it takes precedence when both could apply.
        /// </summary>
        [SerializeField]
        Vector3 computerPlayerNamePosition;
        [SerializeField]
        Transform PlayerNameScoreBoxHolder;

        //VFX Sorting Axes
        [HideInInspector]
        public bool[] vfxMirrorAxes = new bool[3];

        [HideInInspector]
        public bool[] vfxMirrorAxesHotSeat = new bool[3];

        /// <summary>
        /// Index 0 holds the two-player state, so three entries cover two to four players.
        /// SetMaxPlayerCount resizes the array and GetMaxPlayerCount reads its length back.
        /// </summary>
        [HideInInspector]
        public PlayerCountState[] playerCountStates = new PlayerCountState[3];

        /// <summary>
        /// Marks a panel whose score box and name need the hot-seat layout changes in
        /// SetHotSeatMode.
        /// </summary>
        [SerializeField]
        bool flip;

        /// <summary>
        /// Each element carries filter flags (active or inactive player, local or networked, roll
        /// request, game type) that SetPlayerActiveState and SetPlayerLocalState test.
        /// </summary>
        public PlayerUIElement[] playerStatusDependentElements;
        /// <summary>
        /// Set by SetPlayerLocalState and read by the network filter in SetPlayerActiveState.
        /// </summary>
        bool isLocal;
        bool isHotSeat;
        bool isOnlineMultiplayer;
        ExperienceEnginePlayerElement playerElement;
        ExperienceEngineEmoji emojiComponent;
        Animator uiAnimator;
        /// <summary>
        /// normalRotation and normalScale come from the transform in Awake, before any hot-seat
        /// change, and are restored when hot-seat mode is switched off.
        /// </summary>
        Vector3 normalRotation;
        Vector3 normalScale;
        MaterialPropertyBlock playerImagePropBlock;
        MaterialPropertyBlock flagPropBlock;
        /// <summary>
        /// Set only by SetAutoPlayState; while it is true, Update watches for a stopping click.
        /// </summary>
        bool isAutoPlayOn = false;
        void Awake() {
            playerElement = GetComponent<ExperienceEnginePlayerElement>();
            emojiComponent = GetComponentInChildren<ExperienceEngineEmoji>();
            uiAnimator = GetComponentInChildren<Animator>();

            if (playerElement == null) {
                string errorMessage = string.Format("[ERROR] [EE] :: {0} does not have an ExperienceEnginePlayerElement component attached. "
                    + "ExperienceEnginePlayerUI component requires an ExperienceEnginePlayerElement component.", gameObject.name);
                Debug.LogError(errorMessage, this);
            }

            if (flagSpriteRenderer == null) {
                string errorMessage = string.Format("[ERROR] [EE] :: {0} does not have a flag sprite renderer assigned.", gameObject.name);
                Debug.LogError(errorMessage, this);
            }

            if (emojiComponent == null) {
                string errorMessage = string.Format("[ERROR] [EE] :: {0} does not have an ExperienceEngineEmoji component in any of its children. "
                    + "ExperienceEnginePlayerUI component requires an ExperienceEngineEmoji component in any object of its hierarchy.", gameObject.name);
                Debug.LogError(errorMessage, this);
            }

            if (uiAnimator == null) {
                string errorMessage = string.Format("[ERROR] [EE] :: {0} does not have an Animator component in any of its children. "
                    + "ExperienceEnginePlayerUI component requires an Animator component in any object of its hierarchy.", gameObject.name);
                Debug.LogError(errorMessage, this);
            }

            if (autoPlayUI == null) {
                string errorMessage = string.Format("[ERROR] [EE] :: {0} does not have an assigned Auto Play UI GameObject. "
                    + "ExperienceEnginePlayerUI component requires Auto Play UI field to be assigned.", gameObject.name);

                Debug.LogError(errorMessage, this);
            }

            if (autoPlayUI.GetComponent<Collider2D>() == null) {
                string errorMessage = string.Format("[ERROR] [EE] :: {0} does not have a Collider2D component on its AutoPlayUI GameObject. "
                    + "ExperienceEnginePlayerUI component requires a Collider2D component on the referenced AutoPlayUI GameObject.", gameObject.name);
                Debug.LogError(errorMessage, this);
            }

            // Sets the flag UV offset once at start; SetFlag later changes only the texture in the
            // same property block.
            SetFlagUVsOffset();
            normalRotation = transform.localEulerAngles;
            normalScale = transform.localScale;
            emojiComponent.Hide();
            // The auto-play UI starts hidden until SetAutoPlayState(true) shows it.
            autoPlayUI.SetActive(false);
        }

        /// <summary>
        /// Update AutoPlay button state
        /// </summary>

        private void Update() {
            // While any overlay is open, clicks never stop auto-play, so taps on overlays do not
            // count.
            if (GlobalOverlayHandler.IsAnyOverlayActive()) return;
            if (isAutoPlayOn && Input.GetMouseButtonDown(0) && !GlobalOverlayHandler.IsAnyOverlayActive()) {
                if (StopAutoPlayEvent != null) {
                    StopAutoPlayEvent();
                    // Clearing the event after invoking it makes the stop callback run once per
                    // subscription, even if further clicks follow.
                    StopAutoPlayEvent = null;
                }
            }
        }

        /// <summary>
        /// Function to calculate UV offsets for the flag shader.
        /// see flagShader.shader
        /// </summary>
        void SetFlagUVsOffset() {
            // GetPropertyBlock fills the new block with the renderer's current overrides, so
            // setting one value keeps the others, such as the flag texture.
            flagPropBlock = new MaterialPropertyBlock();
            flagSpriteRenderer.GetPropertyBlock(flagPropBlock);

            Vector4 UVoffset = flagSpriteRenderer.GetRelativeUVOffset();
            // The vector from GetRelativeUVOffset goes to the flag material's _UVOffset property
            // through the property block, so the shared material is not changed.
            flagPropBlock.SetVector("_UVOffset", UVoffset);
            flagSpriteRenderer.SetPropertyBlock(flagPropBlock);
        }
        /// <summary>
        /// Fade in the emojis
        /// </summary>

        void FadeIn() {
            // Runs from EndOfEmoji and then removes itself, so the handler ShowEmoji adds fires
            // once per emoji.
            uiAnimator.SetTrigger("FadeIn");
            emojiComponent.EndOfEmoji -= FadeIn;
        }

        /// <summary>
        /// Set the player name
        /// </summary>
        /// <param name="newText"> Text string for the player name</param>
        public void SetText(string newText) {
            // Looks up the first TextMeshPro in the hierarchy on each call; if there is no label,
            // the name is silently left unset.
            TMPro.TextMeshPro textLabel = GetComponentInChildren<TMPro.TextMeshPro>();
            if (textLabel != null) textLabel.SetText(newText);
        }

        /// <summary>
        /// Set the flag based on the country selected
        /// </summary>
        /// <param name="flag"> Texture object of the user country flag</param>
        public void SetFlag(Texture2D flag) {
            if (flagSpriteRenderer != null) {
                // Same read-modify-write as SetFlagUVsOffset, so the UV offset set in Awake is
                // kept when the texture changes.
                flagPropBlock = new MaterialPropertyBlock();
                flagSpriteRenderer.GetPropertyBlock(flagPropBlock);
                flagPropBlock.SetTexture("_FlagTex", flag);
                flagSpriteRenderer.SetPropertyBlock(flagPropBlock);
            }
        }

        /// <summary>
        /// Set player's profile image 
        /// </summary>
        /// <param name="image"></param>
        public void SetProfileImage(Texture2D image) {
            // A null texture leaves the current profile image in place.
            if (image != null) {
                playerImagePropBlock = new MaterialPropertyBlock();
                profileImageRenderer.GetPropertyBlock(playerImagePropBlock);
                playerImagePropBlock.SetTexture("_Texture", image);
                profileImageRenderer.SetPropertyBlock(playerImagePropBlock);
            }
        }
        public void UpdateProfileImage(Sprite image) {
            if (image != null) {
                // The sprite is converted to a texture so it can go to the same _Texture property
                // that SetProfileImage uses.
                Texture2D profileImageTexture = Utilities.TextureFromSprite(image);
                playerImagePropBlock = new MaterialPropertyBlock();
                profileImageRenderer.GetPropertyBlock(playerImagePropBlock);
                playerImagePropBlock.SetTexture("_Texture", profileImageTexture);
                profileImageRenderer.SetPropertyBlock(playerImagePropBlock);
            }
        }

        /// <summary>
        /// Set game mode based on the scene created when it's both players on one device
        /// </summary>
        /// <param name="isHotseatMode"></param>
        public void SetHotSeatMode(bool isHotseatMode) {
            // Leaving hot-seat mode returns to the rotation and scale recorded in Awake.
            Vector3 rotation = isHotseatMode ? hotSeatRotation : normalRotation;
            Vector3 scale = isHotseatMode ? hotSeatScale : normalScale;

            //score and name position for hotseat mode for player 2 / player 3 / player 4
            if (flip) {
                // Flipped panels change the box scale and name position only when entering
                // hot-seat mode; passing false does not change them.
                if (isHotseatMode) {
                    PlayerNameScoreBoxHolder.localScale = boxHolderScale;
                    playerNameTransform.localPosition = hotseatPlayerNamePosition;
                }
            }

            // Either the image and name pieces rotate on their own, or the whole root rotates and
            // scales.
            if (usePlayerImageAndNameTransforms) {
                playerImageTransform.localEulerAngles = rotation;
                playerNameTransform.localEulerAngles = rotation;
            }
            else {
                transform.localEulerAngles = rotation;
                transform.localScale = scale;
            }

            // The emoji takes the same rotation in both cases, so it faces the same way as the
            // panel.
            emojiComponent.transform.localEulerAngles = rotation;

            //name position for computer mode
            bool isVsComputer = LPUnidux.LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.VS_COMPUTER;
            // This runs after the hot-seat name position, so in vs-computer games the computer
            // position takes effect.
            if (isVsComputer) {
                playerNameTransform.localPosition = computerPlayerNamePosition;
            }

            //score and name position for computer mode (player2 is secluded character)
            if (isVsComputer || LPUnidux.LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.LOCAL_MULTIPLAYER) {
                // Enlarges the name text in vs-computer and local multiplayer games.
                playerNameText.localScale = new Vector3(1.1f, 1.1f, 1.1f);
            }

        }

        /// <summary>
        /// activeCorners is used only when its length equals numberOfPlayers; otherwise the
        /// per-count state decides. For example, with 3 players and corners {0, 1, 3}, the panel
        /// with playerCornerId 2 is hidden.
        /// </summary>
        public void SetCurrentPlayerState(int numberOfPlayers, int[] activeCorners = null) {
            //use corners
            if (activeCorners != null && numberOfPlayers == activeCorners.Length) {
                // The panel shows only if its own corner is in the list.
                bool enabled = activeCorners.Contains(playerCornerId) ? true : false;
                gameObject.SetActive(enabled);
            }
            else {
                //player count state
                int stateIndex = numberOfPlayers - 2;
                // stateIndex maps 2 players to 0 and 4 players to 2. A count past the end of the
                // array logs an error and leaves the panel's active state unchanged.
                if (stateIndex >= playerCountStates.Length) {
                    string errorMessage = string.Format("[ERROR] [EE] :: {0} does not have a player state for the number active of players: {1}",
                        gameObject.name, numberOfPlayers);
                    Debug.LogError(errorMessage);
                    return;
                }

                gameObject.SetActive(playerCountStates[stateIndex].isActive);
            }
        }
        /// <summary>
        /// Resizes playerCountStates to maxPlayers - 1 entries and copies over as many existing
        /// entries as fit. For example, maxPlayers 3 keeps the first two of three states, while
        /// maxPlayers 5 keeps three and adds one entry with the element type's default value.
        /// </summary>
        public void SetMaxPlayerCount(int maxPlayers) {
            int maxPlayerIndex = maxPlayers - 1;
            PlayerCountState[] temp = new PlayerCountState[maxPlayerIndex];
            // Copies the smaller of the old length and the new length, so Array.Copy never reads
            // or writes past either array.
            int length = playerCountStates.Length > maxPlayerIndex ? maxPlayerIndex : playerCountStates.Length;
            Array.Copy(playerCountStates, temp, length);
            playerCountStates = temp;
        }
        public void SetPlayerLocalState(bool isLocalPlayer, bool isComputer) {
            // Only elements flagged as both local-only and inactive-player-only are toggled here;
            // they show for a local human player and hide for a computer player.
            bool shouldEnable = isLocalPlayer && !isComputer;
            for (int i = 0; i < playerStatusDependentElements.Length; i++) {
                if (playerStatusDependentElements[i].isLocalOnly &&
                    playerStatusDependentElements[i].inactivePlayerOnly) {
                    playerStatusDependentElements[i].gameObject.SetActive(shouldEnable);
                }
            }
            isLocal = isLocalPlayer;
        }

        /// <summary>
        /// An element is shown only if all four filters pass. Within each filter, an element with
        /// none of that filter's flags set always passes.
        /// </summary>
        public void SetPlayerActiveState(bool isActive, bool isRequestingRoll) {

            for (int i = 0; i < playerStatusDependentElements.Length; i++) {
                PlayerUIElement element = playerStatusDependentElements[i];
                bool isStateValid = false;
                // For example, an activePlayerOnly element fails this filter when isActive is
                // false, and an element with neither flag passes.
                if ((element.activePlayerOnly && isActive) ||
                   (element.inactivePlayerOnly && !isActive) ||
                   (!element.activePlayerOnly && !element.inactivePlayerOnly)) {
                    isStateValid = true;
                }

                bool isNetworkValid = false;
                if ((element.isLocalOnly && isLocal) ||
                    (element.isNetworkedOnly && !isLocal) ||
                    (!element.isLocalOnly && !element.isNetworkedOnly)) {
                    isNetworkValid = true;
                }

                bool isRollRequestValid = false;
                // Elements without requestRollOnly ignore isRequestingRoll.
                if ((element.requestRollOnly && isRequestingRoll) || !element.requestRollOnly) {
                    isRollRequestValid = true;
                }

                bool isMultiplayerStateValid = false;
                // vsComputerOnly passes when neither hot-seat nor online is stored, which
                // SetPlayerGameTypeState sets.
                if ((element.hotSeatOnly && isHotSeat) ||
                    (element.onlineMultiplayerOnly && isOnlineMultiplayer) ||
                    (element.vsComputerOnly && !isHotSeat && !isOnlineMultiplayer) ||
                    (!element.hotSeatOnly && !element.onlineMultiplayerOnly && !element.vsComputerOnly)) {
                    isMultiplayerStateValid = true;
                }

                bool isValid = isStateValid && isNetworkValid && isRollRequestValid && isMultiplayerStateValid;

                if (!isValid) {
                    if (element.gameObject != null) {
                        // An element with a UI animation plays its toggle and is deactivated 0.2 s
                        // later, instead of being switched off at once.
                        ExperienceEngineGenericUIAnim genericUIAnim = element.gameObject.GetComponentInChildren<ExperienceEngineGenericUIAnim>();
                        if (genericUIAnim != null) {
                            genericUIAnim.SetToggleUI();
                            Observable.Timer(TimeSpan.FromSeconds(0.2f))
                                  .Do(x => genericUIAnim.SetInactive()).Subscribe();
                            // Skips the immediate SetActive below, so the animation can finish
                            // before SetInactive runs.
                            continue;
                        }
                    }
                    else {
                        LudoLogger.LogNullException(nameof(ExperienceEnginePlayerUI), nameof(SetPlayerActiveState), "element.gameObject");
                    }

                }
                // Valid elements are activated and invalid ones without an animation are
                // deactivated at once.
                element.gameObject.SetActive(isValid);
            }
        }

        /// <summary>
        /// Stores the game-type flags and then refreshes the elements as an inactive player not
        /// requesting a roll, so the new filters take effect at once.
        /// </summary>
        public void SetPlayerGameTypeState(bool isHotSeatMode, bool isOnlineGame) {
            isHotSeat = isHotSeatMode;
            isOnlineMultiplayer = isOnlineGame;
            SetPlayerActiveState(false, false);
        }

        public void SetAutoPlayState(bool state) {
            if (autoPlayUI != null) {
                autoPlayUI.SetActive(state);
                // isAutoPlayOn changes only when the UI exists, so Update never watches clicks for
                // a missing auto-play UI.
                isAutoPlayOn = state;
            }
            else {
                LudoLogger.LogNullException(nameof(ExperienceEnginePlayerUI), nameof(SetAutoPlayState), nameof(autoPlayUI));
            }
        }

        /// <summary>
        /// Accessor for the player member
        /// this function is most commonly used to get the number 
        ///  of the player for checking which pieces belong to which 
        ///  player during game play
        /// it is a more robust form of capturing pevious 
        ///  transform.parent checks throughout core EE code
        /// </summary>
        /// <returns> return the value of the player member</returns>
        public int GetPlayer() {
            // Forwards to the ExperienceEnginePlayerElement found in Awake.
            return playerElement.GetPlayer();
        }
        public int GetCurrentPlayerNum(int numberOfPlayers) {
            // Uses the same count-minus-two index as SetCurrentPlayerState; for example, 3 players
            // reads playerCountStates[1].
            int stateIndex = numberOfPlayers - 2;
            return playerCountStates[stateIndex].playerNum;
        }

        /// <summary>
        /// The reverse of SetMaxPlayerCount: three states mean four players.
        /// </summary>
        public int GetMaxPlayerCount() {
            //off by one
            return playerCountStates.Length + 1;
        }
        public string GetPlayerName() {
            // Reads the same first TextMeshPro that SetText writes, and returns null when there is
            // none.
            TMPro.TextMeshPro textLabel = GetComponentInChildren<TMPro.TextMeshPro>();
            if (textLabel != null) return textLabel.text;
            return null;
        }
        /// <summary>
        /// Collects every local-only element, whatever its other flags.
        /// </summary>
        public GameObject[] GetLocalOnlyElements() {
            List<GameObject> localOnlyList = new List<GameObject>();
            for (int i = 0; i < playerStatusDependentElements.Length; i++) {
                if (playerStatusDependentElements[i].isLocalOnly) {
                    localOnlyList.Add(playerStatusDependentElements[i].gameObject);
                }
            }
            return localOnlyList.ToArray();
        }
        public Transform GetPlayerImageTransform() {
            return playerImageTransform;
        }
        public Transform GetPlayerNameTransform() {
            return playerNameTransform;
        }
        public SpriteRenderer GetPlayerImageRenderer() {
            return profileImageRenderer;
        }

        public bool ShouldUseImageAndNameTransforms() {
            return usePlayerImageAndNameTransforms;
        }

        /// <summary>
        /// Based on the status casts the emojis
        /// </summary>
        /// <param name="state"></param>
        public void ShowEmoji(EmojiState state) {
            // Ignored while an emoji is already playing, so FadeIn is not subscribed twice for one
            // emoji.
            if (!emojiComponent.IsPlaying()) {
                // The panel fades out while the emoji shows; the FadeIn handler fades it back when
                // the emoji ends.
                uiAnimator.SetTrigger("FadeOut");
                emojiComponent.Show();
                emojiComponent.SetEmojiState(state);
                emojiComponent.EndOfEmoji += FadeIn;
            }
        }
        /// <summary>
        /// Resets the emoji animator before hiding, so the next ShowEmoji starts from its initial
        /// state.
        /// </summary>
        public void ResetEmoji() {
            emojiComponent.ResetAnimator();
            emojiComponent.Hide();
        }
    }
}
