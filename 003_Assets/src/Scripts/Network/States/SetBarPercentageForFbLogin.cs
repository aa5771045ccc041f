/*
 * Defines the action and the reducer that store the Fb login bar percentage in fbLoginSate.
 */
using TeldaLio;
using System;
using UniRx;
using UnityEngine;
using Unity.SceneManagement;
using static LPUnidux;
using Unidux;
using Zenject;
public static class SetBarPercentageForFbLogin
{

    public class Action

    {
        public float percent;

    }

    public class Reducer : ReducerBase<LPUIState, SetBarPercentageForFbLogin.Action>

    {

        public override LPUIState Reduce(LPUIState state, Action action)

        {
            // The value is stored as given, with no clamping to any range. Marking the slice
            // changed lets IsStateChanged subscribers react.
            state.fbLoginSate.percentage = action.percent;
            state.fbLoginSate.SetStateChanged(true);
            return state;
        }
    }
}
