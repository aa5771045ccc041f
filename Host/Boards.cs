// The board scenes (ExperienceEngine, ExperienceEngineShortLudo, ExperienceEngineCricket, ExperienceEngineTreasureHunt):
// the cells, tokens, dice and panels that the scene files held, built as the board's code expects them, and the scene's
// context: its installer, the bindings its ZenjectBinding components made (the board, and the actuator under its interfaces).
using System;
using System.Linq;
using System.Reflection;
using EE;
using TMPro;
using UnityEngine;
using Zenject;

namespace Host
{
    public static class Boards
    {
        /// <summary>Builds the board scene of that name; false when the name is not a board's.</summary>
        public static bool Build(string sceneName)
        {
            switch (sceneName)
            {
                case "ExperienceEngine":
                    Run(sceneName, typeof(ExperienceEngineInstaller), typeof(GameInteractor), typeof(ExperienceEngineActuator), Classic);
                    return true;
                case "ExperienceEngineShortLudo":
                    Run(sceneName, typeof(ShortLudoExperienceEngineInstaller), typeof(ShortLudoGameInteractor), typeof(ShortLudoExperienceEngineActuator), Short);
                    return true;
                case "ExperienceEngineCricket":
                    Run(sceneName, typeof(CricketExperienceEngineInstaller), typeof(CricketGameInteractor), typeof(CricketExperienceEngineActuator), Cricket);
                    return true;
                case "ExperienceEngineTreasureHunt":
                    Run(sceneName, typeof(TreasureExperienceEngineInstaller), typeof(TreasureGameInteractor), typeof(TreasureExperienceEngineActuator), Treasure);
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>Roots inactive, then the scene context: installer, the scene's bindings, injection, activation.</summary>
        static void Run(string sceneName, Type installer, Type interactor, Type actuator, Func<GameObject, GameObject, ExperienceEngine> board)
        {
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            var root = new GameObject(sceneName);
            root.SetActive(false);
            ExperienceEngine engine = board(root, prefabs);
            var actuatorRoot = new GameObject(actuator.Name);
            actuatorRoot.SetActive(false);
            Component act = actuatorRoot.AddComponent(actuator);
            Art(act);
            var interactorRoot = new GameObject(interactor.Name);
            interactorRoot.SetActive(false);
            Component nav = interactorRoot.AddComponent(interactor);
            SceneContext.Run(sceneName, new[] { root, actuatorRoot, interactorRoot }, container =>
            {
                container.Bind(engine.GetType()).FromInstance(engine);
                container.Bind(new[] { actuator }.Concat(actuator.GetInterfaces()).ToArray()).FromInstance(act);
                container.Bind(interactor).FromInstance(nav);
            }, installer);
        }

        // The four boards

        static ExperienceEngine Classic(GameObject root, GameObject prefabs)
        {
            var board = Common<ExperienceEngineClassic, ExperienceEngineTokenClassic>(root, prefabs, 52, 5);
            board.lastNormalCell = 52;
            board.firstCutVFXShort = Prefab(prefabs, "VFX_FirstCutQuick", typeof(VFXColorizer), typeof(VFXQuickFirstCut));
            board.modesProperties = new[]
            {
                new ExperienceEngineClassic.ModeProperties { mode = ExperienceEngineClassic.Modes.Normal },
                new ExperienceEngineClassic.ModeProperties { mode = ExperienceEngineClassic.Modes.Quick, lockHomeStretchAtStart = true,
                    lockedHomeCell = Locks(prefabs), arrowStrip = Prefab(prefabs, "ArrowStrip", typeof(Animator)) }
            };
            return board;
        }

        static ExperienceEngine Short(GameObject root, GameObject prefabs)
        {
            var board = Common<ExperienceEngineShortLudo, ExperienceEngineTokenShortLudo>(root, prefabs, 36, 3);
            board.lastNormalCell = 36;
            board.firstCutVFXShort = Prefab(prefabs, "VFX_FirstCutQuick", typeof(VFXColorizer), typeof(VFXQuickFirstCut));
            board.modesProperties = new[]
            {
                new ExperienceEngineShortLudo.ModeProperties { mode = ExperienceEngineShortLudo.Modes.Normal },
                new ExperienceEngineShortLudo.ModeProperties { mode = ExperienceEngineShortLudo.Modes.Short, lockHomeStretchAtStart = true,
                    lockedHomeCell = Locks(prefabs), arrowStrip = Prefab(prefabs, "ArrowStrip", typeof(Animator)) }
            };
            return board;
        }

        static ExperienceEngine Cricket(GameObject root, GameObject prefabs)
        {
            var board = Common<ExperienceEngineCricket, ExperienceEngineTokenCricket>(root, prefabs, 36, 0);
            board.lastCellIndex = 36;
            board.normalCell = Prefab(prefabs, "NormalCell", typeof(ExperienceEngineCell));
            board.safeCell = Prefab(prefabs, "SafeCell", typeof(ExperienceEngineCell), typeof(ExperienceEnginePlayerElement));
            board.freehitCell = Prefab(prefabs, "FreeHitCell", typeof(ExperienceEngineCell));
            board.runoutCell = Prefab(prefabs, "RunOutCell", typeof(ExperienceEngineCell));
            board.smallText = Prefab(prefabs, "VFX_SmallText", typeof(VFXSmallText));
            board.largeText = Prefab(prefabs, "VFX_LargeText", typeof(VFXLargeText));
            board.playerProfileVFX = Prefab(prefabs, "VFX_PlayerProfile", typeof(VFXPlayerProfile));
            board.thrownTokenVFX = Prefab(prefabs, "VFX_ThrownToken", typeof(Animator), typeof(VFXMoveToTarget), typeof(ExperienceEnginePlayerElement), typeof(VFXColorizer));
            board.removedTokenVFX = Prefab(prefabs, "VFX_RemovedToken", typeof(Animator), typeof(ExperienceEnginePlayerElement), typeof(VFXColorizer));
            board.removePlayerCornerVFX = Prefab(prefabs, "VFX_RemovePlayerCorner", typeof(Animator), typeof(ExperienceEnginePlayerElement), typeof(VFXColorizer));
            board.winnerPlayerCornerVFX = Prefab(prefabs, "VFX_WinnerPlayerCorner", typeof(Animator), typeof(ExperienceEnginePlayerElement), typeof(VFXColorizer));
            board.freeHitResultVFX = Prefab(prefabs, "VFX_FreeHitResult", typeof(Animator), typeof(VFXMoveToTarget));
            Child(root, "TurnCounter", typeof(ExperienceEngineTurnCounter));
            Child(root, "FreeHitWheel", typeof(Animator), typeof(ExperienceEngineFreeHitMiniGame));
            for (int p = 1; p <= 4; p++)
            {
                Child(root, "Score " + p, typeof(ExperienceEnginePlayerElement), typeof(ExperienceEnginePlayerScore)).GetComponent<ExperienceEnginePlayerElement>().SetPlayer(p);
                Child(root, "ScoreHistory " + p, typeof(ExperienceEnginePlayerElement), typeof(ExperienceEnginePlayerScoreHistory)).GetComponent<ExperienceEnginePlayerElement>().SetPlayer(p);
            }
            return board;
        }

        static ExperienceEngine Treasure(GameObject root, GameObject prefabs)
        {
            var board = Common<ExperienceEngineTreasureHunt, ExperienceEngineTokenClassic>(root, prefabs, 52, 5);
            board.lastNormalCell = 52;
            board.modesProperties = new[] { new ExperienceEngineClassic.ModeProperties { mode = ExperienceEngineClassic.Modes.Normal } };
            board.normalCell = Prefab(prefabs, "NormalCell", typeof(ExperienceEngineCell));
            board.safeCell = Prefab(prefabs, "SafeCell", typeof(ExperienceEngineCell), typeof(ExperienceEnginePlayerElement));
            board.chestCell = Prefab(prefabs, "ChestCell", typeof(ExperienceEngineCell));
            board.gemCell = Prefab(prefabs, "GemCell", typeof(ExperienceEngineCell));
            board.showChestResultVFX = Prefab(prefabs, "VFX_ChestResult", typeof(Animator), typeof(VFXMoveToTarget));
            board.A2BVfxPrefab = Prefab(prefabs, "VFX_A2B", typeof(VFXA2B));
            GameObject picker = Child(root, "ChestPicker", typeof(Animator), typeof(ExperienceEngineChestPicker), typeof(ChestPickerClips));
            picker.transform.position = new Vector3(100, 0, 0);
            for (int p = 1; p <= 4; p++)
            {
                GameObject gems = Child(root, "Gems " + p, typeof(ExperienceEnginePlayerElement), typeof(ExperienceEnginePlayerGemsCounter));
                gems.GetComponent<ExperienceEnginePlayerElement>().SetPlayer(p);
                gems.GetComponentInChildren<TextMeshPro>(true).text = "0";
            }
            return board;
        }

        /// <summary>What every board scene held: a ring of track cells and the home stretches after it, the corners, each
        /// player's tokens, name panel and emoji panel, the dice, the turn timer, the gems panel, and the board itself.</summary>
        static TBoard Common<TBoard, TToken>(GameObject root, GameObject prefabs, int track, int stretch)
            where TBoard : ExperienceEngine where TToken : ExperienceEngineToken
        {
            GameObject cells = Child(root, "Board");
            int quarter = track / 4;
            for (int i = 1; i <= track + 4 * stretch; i++)
            {
                float a = ((i <= track ? i - 1 : ((i - track - 1) / stretch) * quarter)) * Mathf.PI * 2 / track;
                float r = i <= track ? 6 : 5 - (i - track - 1) % stretch;
                GameObject cell = Child(cells, "Cell " + i, typeof(ExperienceEngineCell));
                cell.transform.position = new Vector3(Mathf.Cos(a) * r, Mathf.Sin(a) * r, 0);
                cell.GetComponent<ExperienceEngineCell>().SetIndex(i);
            }

            var corners = new Transform[4];
            var borders = new GameObject[4];
            for (int p = 1; p <= 4; p++)
            {
                corners[p - 1] = Child(cells, "Corner " + p).transform;
                corners[p - 1].position = new Vector3(p <= 2 ? -8 : 8, p % 2 == 0 ? 8 : -8, 0);
                borders[p - 1] = Child(root, "AvatarBorder " + p);
                for (int k = 1; k <= 4; k++)
                {
                    GameObject token = Child(cells, "Token" + p + "-" + k, typeof(ExperienceEnginePlayerElement), typeof(Animator), typeof(SpriteRenderer), typeof(TToken));
                    // as the token prefab held it: its player element colours the token's sprite
                    typeof(ExperienceEnginePlayerElement).GetField("colorSpriteRenderers", BindingFlags.Instance | BindingFlags.NonPublic)
                        .SetValue(token.GetComponent<ExperienceEnginePlayerElement>(), new[] { token.GetComponent<SpriteRenderer>() });
                    token.GetComponent<ExperienceEnginePlayerElement>().SetPlayer(p);
                    token.GetComponent<TToken>().SetTokenID(k);
                    token.GetComponent<TToken>().SetCornerPosition(corners[p - 1]);
                }

                GameObject ui = Child(root, "Player " + p, typeof(ExperienceEnginePlayerElement));
                ui.GetComponent<ExperienceEnginePlayerElement>().SetPlayer(p);
                Child(ui, "Emoji", typeof(Animator), typeof(ExperienceEngineEmoji));
                Child(ui, "Name", typeof(TextMeshPro));
                ui.AddComponent<Animator>();
                // which corners show for 2, 3 and 4 players, and the player each stands for
                ui.AddComponent<ExperienceEnginePlayerUI>().playerCountStates = new[]
                {
                    new PlayerCountState { isActive = p == 1 || p == 3, playerNum = p == 1 ? 1 : 2 },
                    new PlayerCountState { isActive = p != 4, playerNum = p },
                    new PlayerCountState { isActive = true, playerNum = p }
                };
                GameObject emojiPanel = Child(root, "EmojiPanel " + p, typeof(ExperienceEnginePlayerElement), typeof(ExperienceEngineEmojiUI));
                emojiPanel.GetComponent<ExperienceEnginePlayerElement>().SetPlayer(p);
                // its emoji buttons, "Emoji<State><player>": each one's onClick plays that EmojiState, as the scene's buttons did
                foreach (EmojiState e in Enum.GetValues(typeof(EmojiState)))
                    Child(emojiPanel, "Emoji" + e + p, typeof(UnityEngine.UI.Button)).GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => emojiPanel.GetComponent<ExperienceEngineEmojiUI>().PlayEmoji((int)e));
            }
            Child(root, "Dice", typeof(Animator), typeof(ExperienceEngineDice));
            Child(root, "Timer", typeof(ExperienceEngineTimerAnalog));
            Child(root, "GemsPanel", typeof(ExperienceEngineGemsUI));

            var board = Child(root, typeof(TBoard).Name, typeof(TBoard)).GetComponent<TBoard>();
            board.playerStartCells = Enumerable.Range(0, 4).Select(p => 1 + p * quarter).ToArray();
            board.playerCorners = corners;
            board.playerAvatarBorders = borders;
            board.gameBoardRef = cells;
            board.audioChatController = Child(root, "AudioChatController", typeof(AudioChatController)).transform;
            board.yahtzeeText = Prefab(prefabs, "VFX_YahtzeeText", typeof(VFXYahtzeeText));
            board.tokenCutVFX = Prefab(prefabs, "VFX_TokenCut", typeof(Animator), typeof(VFXColorizer));
            board.timeOutVFX = Prefab(prefabs, "VFX_TimeOut", typeof(ExperienceEnginePlayerElement));
            board.diceTypeDataObject = ScriptableObject.CreateInstance<ExperienceEngineDiceTypeDataObject>();
            board.diceTypeDataObject.InitOptions(new[] { DiceType.Default });
            return board;
        }

        /// <summary>The pictures the scene gave the actuator (avatars, bot pictures, score dots): blank textures.</summary>
        static void Art(Component actuator)
        {
            foreach (var f in actuator.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public))
                if (f.GetValue(actuator) is Texture2D[] pictures)
                    for (int i = 0; i < pictures.Length; i++) pictures[i] = pictures[i] ?? new Texture2D(64, 64) { name = f.Name + " " + i };
        }

        static GameObject[] Locks(GameObject prefabs)
        {
            return Enumerable.Range(1, 4).Select(i => Prefab(prefabs, "LockedHomeCell " + i, typeof(Animator))).ToArray();
        }

        static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            foreach (Type t in components) go.AddComponent(t);
            return go;
        }

        /// <summary>A prefab: active itself, kept under an inactive holder, so that only its instances wake.</summary>
        static GameObject Prefab(GameObject prefabs, string name, params Type[] components)
        {
            return Child(prefabs, name, components);
        }
    }

    /// <summary>The animation clips of the Treasure board's chest picker: their events (RaiseEndOfIntro, RaiseClickedChest,
    /// RaiseEndOfResult) on the frame clock, as the clips raised them in Unity; and the three chests the player taps.</summary>
    public class ChestPickerClips : MonoBehaviour
    {
        public float introLength = 0.5f;
        public float openChestLength = 0.5f;
        public float resultLength = 1f;

        ExperienceEngineChestPicker picker;
        Animator animator;
        float introEnds = -1f, clickEnds = -1f, resultEnds = -1f;
        int lastPickedChest, lastNumOfGems;

        void Awake()
        {
            picker = GetComponent<ExperienceEngineChestPicker>();
            animator = GetComponent<Animator>();
            string[] chests = { "chestACollider", "chestBCollider", "chestCCollider" };
            for (int i = 0; i < chests.Length; i++)
            {
                Transform chest = transform.Find(chests[i]);
                chest.localPosition = new Vector3((i - 1) * 2, 0, 0);
                chest.gameObject.AddComponent<ChestTap>();
            }
        }

        void OnEnable()
        {
            introEnds = Time.time + introLength;
            clickEnds = resultEnds = -1f;
            lastPickedChest = lastNumOfGems = 0;
        }

        void Update()
        {
            int picked = animator.GetInteger("pickedChest");
            if (picked != 0 && lastPickedChest == 0) clickEnds = Time.time + openChestLength;
            lastPickedChest = picked;
            int gems = animator.GetInteger("numOfGems");
            if (gems != 0 && lastNumOfGems == 0) resultEnds = Time.time + resultLength;
            lastNumOfGems = gems;

            if (introEnds >= 0 && Time.time >= introEnds) { introEnds = -1f; picker.RaiseEndOfIntro(); }
            if (clickEnds >= 0 && Time.time >= clickEnds) { clickEnds = -1f; picker.RaiseClickedChest(); }
            if (resultEnds >= 0 && Time.time >= resultEnds) { resultEnds = -1f; picker.RaiseEndOfResult(); }
        }
    }

    /// <summary>A tap on a chest: the touch at the chest's place on the screen, which the picker hit-tests itself.</summary>
    public class ChestTap : MonoBehaviour
    {
        void OnMouseDown()
        {
            Camera cam = Camera.main;
            Vector3 d = transform.position - cam.transform.position;
            float h = cam.orthographicSize, w = h * cam.aspect;
            Input.PressMouseButton(0, new Vector3((d.x / (2 * w) + 0.5f) * Screen.width, (d.y / (2 * h) + 0.5f) * Screen.height, 0));
        }
    }
}
