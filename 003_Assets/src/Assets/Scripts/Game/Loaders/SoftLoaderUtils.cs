/*
 * Shows a soft loader that blocks clicks while a caller's asynchronous action runs, and adds a
 * loading bar only if the action outlasts a minimum delay. BeginClickBlocker hands the action a
 * success callback and a failure callback. Both callbacks end the blocker; failure also checks
 * connectivity and shows the matching popup.
 */
using UnityEngine;
using System;
using UniRx;

public class SoftLoadderUtils : MonoBehaviour
{
    /// <summary>
    /// Shared delay-timer subscription, empty at start so EndClickBlocker can dispose it before any
    /// BeginClickBlocker call.
    /// </summary>
    static IDisposable _TminCountdownAction = Disposable.Empty;

    public static void BeginClickBlocker(Action<Action,Action> action,float mintime)
    {

        SoftLoaderActions.DispatchShowSoftLoader ();

        // The bar appears only if the timer completes before EndClickBlocker disposes this
        // subscription: with mintime 2 and an action that finishes after 0.5 s, no bar is shown.
        _TminCountdownAction = Observable.DoOnCompleted(Observable.Timer(TimeSpan.FromSeconds(mintime)),()=>
        {
                //start loader
                SoftLoaderActions.DispatchShowSoftLoaderLoadingBar ();
        }).Subscribe ();

        action(()=>
            {
                EndClickBlocker();
            },()=>
            {
                //End the loader
                EndClickBlocker();
                
                //show no network pop
                TestConnectivityManager.getInstance(UniversalStaticConfiguration.getInstance()).InternetCheck((isInternetAvailable) =>
                {
                    // A result of -1 shows the no-internet popup; any other value is treated as a
                    // session timeout.
                    if (isInternetAvailable == -1)
                    {
                        NoInternetConnectionDisplayActions.DispatchShowAction();
                        return;
                    }
                    SessionTimedOutDisplayActions.DispatchShowAction();
                });
            }
         );
    }

    public static void EndClickBlocker()
    {
        SoftLoaderActions.DispatchHideSoftLoader();
        SoftLoaderActions.DispatchHideSoftLoaderLoadingBar ();
        _TminCountdownAction.Dispose ();
    }
}
