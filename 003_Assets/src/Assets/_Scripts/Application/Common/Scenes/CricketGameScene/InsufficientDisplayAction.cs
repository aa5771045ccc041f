/*
 * Unidux action and reducer pair: the reducer copies the action's Status into
 * InsufficientState.show and flags that slice as changed for IsStateChanged subscribers.
 */
using System;
using Unidux;
using UnityEngine;

public static class InsufficientDisplay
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
			state.InsufficientState.show = action.Status;
			state.InsufficientState.SetStateChanged (true);
			return state;
		}
	}
}
