/*
 * Unidux action and reducer pair: the reducer copies the action's Status into
 * OnlineGameResumeDisplayStatus.show and marks that slice as changed so subscribers react.
 */
using System;
using Unidux;
using UnityEngine;

public static class OnlineGameResumeDisplay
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
			state.OnlineGameResumeDisplayStatus.show = action.Status;
			state.OnlineGameResumeDisplayStatus.SetStateChanged (true);
			return state;
		}
	}
}
