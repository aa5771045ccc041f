/*
 * Pairs an action carrying a show flag with a reducer that copies it into the intro sub-state of
 * LPUIState. Two static helpers dispatch that action to the shared LPStore, one with the flag off
 * and one with it on.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using static LPUnidux;
using UnityEngine.SceneManagement;
using Zenject;
using Unidux;

public class IntroSceneAction
{
	public class Action
	{
		public bool show;
	}

	public class Reducer : ReducerBase<LPUIState,Action> 
	{
		public override LPUIState Reduce(LPUIState state, Action action)
		{
			state.introState.show = action.show;
            // The state is changed in place and the same instance is returned, with the sub-state
            // marked changed after the flag is written.
            state.introState.SetStateChanged(true);
            return state;
		}

	}
}

public static class IntroSceneDisplayAction
{
    public static void DispatchHideIntroSceneAction()
    {
        var action = new IntroSceneAction.Action
        {
            show = false
        };
        LPUnidux.LPStore.Dispatch(action);
    }
    public static void DispatchShowIntroSceneAction()
    {
        var action = new IntroSceneAction.Action
        {
            show = true
        };
        LPUnidux.LPStore.Dispatch(action);
    }

}
