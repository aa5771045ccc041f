using UniRx;
using UnityEngine;

/// <summary>
/// Seconds the app spent in the preloader: from the app's start until the SPLASH event.
/// </summary>
public class AppPreloadTime : EventProperty
{
    private float _preloadTime;

    public AppPreloadTime(AnalyticsState state)
    {
        _preloadTime = 0f;

        state.AnalyticsEventsForEventPropertyBeforeEvent
            .Where(value => value == eAnalyticsEvent.SPLASH)
            .Do(value =>
            {
                _preloadTime = Time.realtimeSinceStartup;
            })
            .Subscribe();
    }

    public object GetValue()
    {
        return _preloadTime;
    }
}
