/*
 * Unidux action and reducer pair: the reducer copies the action's Status into
 * DisconnectionState.show and flags that slice as changed for IsStateChanged subscribers.
 */
using System;
using Unidux;
using UnityEngine;

public static class DisconnectionDisplay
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
			state.DisconnectionState.show = action.Status;
			state.DisconnectionState.SetStateChanged (true);
			return state;
		}
	}
}
