/*
 * Defines the network-flag action and its reducer for the LPUIState store. Each action carries a
 * NetworkActionTypes value naming one boolean in state.Network, plus the Status to write there.
 * The reducer switches on the type, mutates the existing state object in place and returns that
 * same instance. Every case except WAS_RECONNECT also marks state.Network as changed, so
 * change-filtered subscribers react.
 */
using System;
using static LPUnidux;
using TeldaLio;
using Unidux;

public static class SetNetworkStates
{
    /// <summary>
    /// Each member selects one Network field; IS_JOINING_ACTION, IS_WAITING_TO_START_ACTION and
    /// IS_WAITING_FOR_OPPONENTS_ACTION have no dispatcher in GameNetworkActions.
    /// </summary>
    public enum NetworkActionTypes
    {
        IS_GAME_SCENE_LOADING_ACTION,
        IS_JOINING_ACTION,
        IS_CREATING_ROOM_ACTION,
        IS_WAITING_TO_START_ACTION,
        IS_WAITING_FOR_OPPONENTS_ACTION,
        IS_GAME_SCENE_ACTIVE_ACTION,
        IS_RECONNECT,
        IS_AUTO_RECONNECT,
        IS_DISPOSE_LOADING_ACTION,
        WAS_RECONNECT,
    }

    public class Action
    {
        public NetworkActionTypes ActionType;
        public bool Status;
        public Action()
        {
        }
    }

    public class Reducer : ReducerBase<LPUIState, SetNetworkStates.Action>
    {
        public Reducer()
        {
        }

        /// <summary>
        /// For an enum value outside the defined members no case matches, so the state is returned
        /// untouched and without the changed flag.
        /// </summary>
        public override LPUIState Reduce(LPUIState state, SetNetworkStates.Action action)
        {
            switch (action.ActionType)
            {
                case NetworkActionTypes.IS_GAME_SCENE_LOADING_ACTION:

                    state.Network.IsGameSceneLoading = action.Status;
                    state.Network.SetStateChanged(true);
                    break;

                case NetworkActionTypes.IS_JOINING_ACTION:

                    state.Network.IsJoining = action.Status;
                    state.Network.SetStateChanged(true);
                    break;

                case NetworkActionTypes.IS_CREATING_ROOM_ACTION:

                    state.Network.IsRoomCreated = action.Status;
                    state.Network.SetStateChanged(true);
                    break;

                case NetworkActionTypes.IS_WAITING_TO_START_ACTION:

                    state.Network.IsWaitingToStart = action.Status;
                    state.Network.SetStateChanged(true);
                    break;

                case NetworkActionTypes.IS_WAITING_FOR_OPPONENTS_ACTION:

                    state.Network.IsWaitingForOpponents = action.Status;
                    state.Network.SetStateChanged(true);
                    break;

                case NetworkActionTypes.IS_GAME_SCENE_ACTIVE_ACTION:
                    state.Network.IsGameSceneActive = action.Status;
                    state.Network.SetStateChanged(true);
                    break;

                case NetworkActionTypes.IS_RECONNECT:

                    state.Network.IsReconnect = action.Status;
                    state.Network.SetStateChanged(true);
                    break;

                case NetworkActionTypes.IS_AUTO_RECONNECT:

                    state.Network.IsAutoReconnect = action.Status;
                    state.Network.SetStateChanged(true);
                    break;

                case NetworkActionTypes.IS_DISPOSE_LOADING_ACTION:

                    state.Network.IsDisposeLoading = action.Status;
                    state.Network.SetStateChanged(true);
                    break;
                // Updates WasReconnect without setting the changed flag. Filtered listeners
                // therefore see the new value only when a later flagged update to state.Network
                // arrives.
                case NetworkActionTypes.WAS_RECONNECT:
                    state.Network.WasReconnect = action.Status;
                    break;
            }

            return state;
        }
    }
}
