using static LPUnidux;
using Unidux;
using UnityEngine;

/// <summary>
/// Action to toggle presence of the soft loader.
/// </summary>
public static class SetSoftLoaderState
{
    public class Action
    {
        public bool isShowing;
    }

    /// <summary>
    /// Sets the flag and always marks the slice changed. Subscribers re-render even when the value
    /// is unchanged.
    /// </summary>
    public class Reducer : ReducerBase<LPUIState, Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            state.SoftLoaderState.isShowing = action.isShowing;
            state.SoftLoaderState.SetStateChanged(true);
            return state;
        }
    }
}

/// <summary>
/// Action to toggle running of the loading animation.
/// </summary>
public static class SetSoftLoaderLoadingBarState
{
    public class Action
    {
        public bool isShowing;
    }

    /// <summary>
    /// A separate slice, so the loading bar animation toggles independently of the loader's
    /// visibility.
    /// </summary>
    public class Reducer : ReducerBase<LPUIState, Action>
    {
        public override LPUIState Reduce(LPUIState state, Action action)
        {
            state.SoftLoaderLoadingBarState.isShowing = action.isShowing;
            state.SoftLoaderLoadingBarState.SetStateChanged(true);
            return state;
        }
    }
}

/// <summary>
/// Dispatcher to toggle soft loader
/// </summary>
public static class SoftLoaderActions
{
    /// <summary>
    /// Show and hide differ only in isShowing. Both go through SetSoftLoaderState.
    /// </summary>
    public static void DispatchShowSoftLoader()
    {
        SetSoftLoaderState.Action action = new SetSoftLoaderState.Action();
        action.isShowing = true;
        LPStore.Dispatch(action);
    }

    public static void DispatchHideSoftLoader()
    {
        SetSoftLoaderState.Action action = new SetSoftLoaderState.Action();
        action.isShowing = false;
        LPStore.Dispatch(action);
    }

    /// <summary>
    /// Toggle loading bar state to show and play the loading bar animation in the soft loader
    /// </summary>
    public static void DispatchShowSoftLoaderLoadingBar()
    {
        SetSoftLoaderLoadingBarState.Action action = new SetSoftLoaderLoadingBarState.Action();
        action.isShowing = true;
        LPStore.Dispatch(action);
    }
    
    /// <summary>
    /// Toggle loading bar state to hide and stop the loading bar animation in the soft loader
    /// </summary>
    public static void DispatchHideSoftLoaderLoadingBar()
    {
        SetSoftLoaderLoadingBarState.Action action = new SetSoftLoaderLoadingBarState.Action();
        action.isShowing = false;
        LPStore.Dispatch(action);
    }
}
