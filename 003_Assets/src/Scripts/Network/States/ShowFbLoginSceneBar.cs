/*
 * Defines the action and the reducer that set fbLoginSate.showBar.
 */
using TeldaLio;
using System;
using UniRx;
using UnityEngine;
using Unity.SceneManagement;
using static LPUnidux;
using Unidux;
using Zenject;
public static class ShowFbLoginSceneBar
{

    public class Action

    {
        /// <summary>
        /// Defaults to true, though the display helpers set it explicitly either way.
        /// </summary>
        public bool show = true;
    }

    public class Reducer : ReducerBase<LPUIState, ShowFbLoginSceneBar.Action>

    {

        public override LPUIState Reduce(LPUIState state, Action action)

        {
            state.fbLoginSate.showBar = action.show;
            // The screen, bar and percentage reducers all write to fbLoginSate, so each of the
            // three marks the same slice changed.
            state.fbLoginSate.SetStateChanged(true);

            return state;
        }
    }
}
