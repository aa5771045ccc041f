/*
 * Unidux action and reducer pair: the reducer copies the action's Status into
 * PrivateTableFullState.show and marks that slice as changed so store subscribers react.
 */
using System;
using Unidux;
using UnityEngine;

public static class PrivateTableFullDisplay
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
			state.PrivateTableFullState.show = action.Status;
			state.PrivateTableFullState.SetStateChanged (true);
			return state;
		}
	}
}
