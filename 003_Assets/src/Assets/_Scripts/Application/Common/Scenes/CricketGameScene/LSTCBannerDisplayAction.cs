/*
 * Unidux action and reducer pair: the reducer copies the action's Status into
 * LSTCBannerStatus.show and flags that slice as changed for IsStateChanged subscribers.
 */
using System;
using Unidux;
using UnityEngine;

public static class LSTCBannerDisplay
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
			state.LSTCBannerStatus.show = action.Status;
			state.LSTCBannerStatus.SetStateChanged (true);
			return state;
		}
	}
}
