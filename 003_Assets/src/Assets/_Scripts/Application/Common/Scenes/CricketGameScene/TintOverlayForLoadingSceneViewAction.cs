/*
 * Unidux action and reducer pair: despite the class name, the reducer writes the action's Status
 * into DisconnectionGenericOverlayState.show and marks that slice as changed for subscribers.
 */
using System;
using Unidux;
using UnityEngine;
using static LPUnidux;

public static class ToggleTintOverlayStatusForLoadingScene
{
	// action

	public class Action
	{
		public bool Status;
	}
	
	// reducer

	public class Reducer : ReducerBase<LPUIState, Action>
	{
		public override LPUIState Reduce(LPUIState state, Action action)
		{
			state.DisconnectionGenericOverlayState.show = action.Status;
			state.DisconnectionGenericOverlayState.SetStateChanged (true);
			return state;
		}
	}
}
