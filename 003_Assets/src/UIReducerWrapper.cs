/*
 * Defines one action type that carries a single enum value, factory methods that build it, and a
 * reducer that applies each value to the shared LPUIState. Player counts go into PlayerSetupType,
 * game modes into Mode and play choices into Choice. An action built with LPActionCreator is
 * passed to Reduce, which changes the matching sub-state field in place.
 */
using Unidux;

public static class UIReducerWrapper
{
    /// <summary>
    /// Each value names one state change handled by Reducer, except NO_ACTION and
    /// SET_RULE_PANEL_GAME_MODE, which leave state as it is there.
    /// </summary>
    public enum LPUIActionTypes
    {
        NO_ACTION,
        APPLY_2P_PLAYER_SETUP_TYPE,
        APPLY_3P_PLAYER_SETUP_TYPE,
        APPLY_4P_PLAYER_SETUP_TYPE,
        APPLY_CLASSIC_MODE,
        APPLY_CRICKET_MODE,
        APPLY_TREASURE_MODE,
        APPLY_QUICK_MODE,
        APPLY_COMING_SOON_MODE,
        APPLY_LOCAL_MULTIPLAYER_CHOICE,
        APPLY_ONLINE_MULTIPLAYER_CHOICE,
        APPLY_VSCOMPUTER_CHOICE,
        APPLY_PRIVATE_TABLE_CHOICE,
        SET_RULE_PANEL_GAME_MODE
    }
    
    /// <summary>
    /// ActionType is the only payload; which field changes, and to what value, is decided entirely
    /// by the reducer's switch.
    /// </summary>
    public class LPUIAction
    {
        public LPUIActionTypes ActionType;
    }
    
    /// <summary>
    /// Each named method returns a new action with a fixed type, the same as calling Create with
    /// that value. Create accepts any value, including ones without a named method.
    /// </summary>
    public static class LPActionCreator
    {
        public static LPUIAction Create(LPUIActionTypes type)
        {
            return new LPUIAction() {ActionType = type};
        }

        public static LPUIAction NoAction()
        {
            return new LPUIAction() {ActionType = LPUIActionTypes.NO_ACTION};
        }

        public static LPUIAction Apply2PlayerSetupType()
        {
            return new LPUIAction() {ActionType = LPUIActionTypes.APPLY_2P_PLAYER_SETUP_TYPE};
        }

        public static LPUIAction Apply3PlayerSetupType()
        {
            return new LPUIAction() {ActionType = LPUIActionTypes.APPLY_3P_PLAYER_SETUP_TYPE};
        }
        
        public static LPUIAction Apply4PlayerSetupType()
        {
            return new LPUIAction() {ActionType = LPUIActionTypes.APPLY_4P_PLAYER_SETUP_TYPE};
        }

        public static LPUIAction ApplyClassicMode()
        {
            return new LPUIAction() {ActionType = LPUIActionTypes.APPLY_CLASSIC_MODE};
        }

        public static LPUIAction ApplyTreasureMode()
        {
            return new LPUIAction() {ActionType = LPUIActionTypes.APPLY_TREASURE_MODE};
        }

        public static LPUIAction ApplyCricketMode()
        {
            return new LPUIAction() {ActionType = LPUIActionTypes.APPLY_CRICKET_MODE};
        }

        /// <summary>
        /// Quick mode in the UI is stored as ModesState.Modes.SHORT by the reducer.
        /// </summary>
        public static LPUIAction ApplyQuickMode()
        {
            return new LPUIAction() {ActionType = LPUIActionTypes.APPLY_QUICK_MODE};
        }

        public static LPUIAction ApplyComingSoonMode()
        {
            return new LPUIAction() {ActionType = LPUIActionTypes.APPLY_COMING_SOON_MODE};
        }
        public static LPUIAction ApplyLocalMultiplayerChoice()
        {
            return new LPUIAction() {ActionType = LPUIActionTypes.APPLY_LOCAL_MULTIPLAYER_CHOICE};
        }
        
        public static LPUIAction ApplyOnlineMultiplayerChoice()
        {
            return new LPUIAction() {ActionType = LPUIActionTypes.APPLY_ONLINE_MULTIPLAYER_CHOICE};
        }

        public static LPUIAction ApplyPrivateTableChoice()
        {
            return new LPUIAction() {ActionType = LPUIActionTypes.APPLY_PRIVATE_TABLE_CHOICE};
        }
        public static LPUIAction ApplyVSComputerChoice()
        {
            return new LPUIAction() {ActionType = LPUIActionTypes.APPLY_VSCOMPUTER_CHOICE};
        }
        public static LPUIAction SetRulePanelGameMode()
        {
            return new LPUIAction() {ActionType = LPUIActionTypes.SET_RULE_PANEL_GAME_MODE};
        }
    }
    
    /// <summary>
    /// Reduce sets at most one field on the incoming state and returns that same instance. It
    /// builds no new state and calls SetStateChanged on no sub-state, unlike
    /// WrongCodeDisplay.Reducer.
    /// </summary>
    public class Reducer : ReducerBase<LPUIState, LPUIAction>
    {
        public override LPUIState Reduce(LPUIState state, LPUIAction action)
        {
            switch (action.ActionType)
            {
                // Logs only; the state is returned unchanged.
                case LPUIActionTypes.NO_ACTION:
                    UnityEngine.Debug.Log("No Action Assigned");
                    break;
                // Player-count actions overwrite CurrentPlayerSetupType, which also replaces
                // CREATE_PRIVATE or JOIN_PRIVATE if one was set. This reducer never sets those two
                // values itself.
                case LPUIActionTypes.APPLY_2P_PLAYER_SETUP_TYPE:
                    state.PlayerSetupType.CurrentPlayerSetupType = PlayerSetTypeState.PlayerSetupType.TWO_PLAYER;
                    break;
                case LPUIActionTypes.APPLY_3P_PLAYER_SETUP_TYPE:
                    state.PlayerSetupType.CurrentPlayerSetupType = PlayerSetTypeState.PlayerSetupType.THREE_PLAYER;
                    break;
                case LPUIActionTypes.APPLY_4P_PLAYER_SETUP_TYPE:
                    state.PlayerSetupType.CurrentPlayerSetupType = PlayerSetTypeState.PlayerSetupType.FOUR_PLAYER;
                    break;
                // QUICK becomes SHORT here, so GetGameMode in TreasureGameInteractor later
                // resolves it to SHORT_LUDO_v1.
                case LPUIActionTypes.APPLY_QUICK_MODE:
                    state.Mode.CurrentMode = ModesState.Modes.SHORT;
                    break;
                case LPUIActionTypes.APPLY_CLASSIC_MODE:
                    state.Mode.CurrentMode = ModesState.Modes.CLASSIC;
                    break;
                case LPUIActionTypes.APPLY_CRICKET_MODE:
                    state.Mode.CurrentMode = ModesState.Modes.CRICKET;
                    break;
                case LPUIActionTypes.APPLY_TREASURE_MODE:
                    state.Mode.CurrentMode = ModesState.Modes.TREASURE;
                    break;
                // COMING_SOON has no engine-mode mapping in GetGameMode, so a game started in this
                // mode gets GameMode.NONE.
                case LPUIActionTypes.APPLY_COMING_SOON_MODE:
                    state.Mode.CurrentMode = ModesState.Modes.COMING_SOON;
                    break;
                // Choice actions change only CurrentChoice and leave RoomCode as it was.
                case LPUIActionTypes.APPLY_LOCAL_MULTIPLAYER_CHOICE:
                    state.Choice.CurrentChoice = ChoiceState.Choices.LOCAL_MULTIPLAYER;
                    break;
                case LPUIActionTypes.APPLY_ONLINE_MULTIPLAYER_CHOICE:
                    state.Choice.CurrentChoice = ChoiceState.Choices.ONLINE_MULTIPLAYER;
                    break;
                case LPUIActionTypes.APPLY_PRIVATE_TABLE_CHOICE:
                    state.Choice.CurrentChoice = ChoiceState.Choices.PRIVATE_TABLE;
                    break;
                case LPUIActionTypes.APPLY_VSCOMPUTER_CHOICE:
                    state.Choice.CurrentChoice = ChoiceState.Choices.VS_COMPUTER;
                    break;
            }

            // SET_RULE_PANEL_GAME_MODE, and any value without a case, reaches this line with the
            // state untouched.
            return state;
        }
    }
}
