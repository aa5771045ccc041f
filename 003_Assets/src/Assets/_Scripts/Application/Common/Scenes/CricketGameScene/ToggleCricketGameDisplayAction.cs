/*
 * Unidux action and reducer pair: the reducer copies the action's Status into
 * CricketExperienceEngineDisplayState.show and marks that slice as changed so store subscribers
 * react.
 */
using System;
using Unidux;
using UnityEngine;

public static class ToggleCricketGameDisplay {

	// action

	public class Action {
		public bool Status;
	}

	// reducer

	public class Reducer : ReducerBase<LPUIState, Action> {
		public override LPUIState Reduce(LPUIState state, Action action) {
			state.CricketExperienceEngineDisplayState.show = action.Status;
			state.CricketExperienceEngineDisplayState.SetStateChanged (true);
			return state;
		}
	}
}
