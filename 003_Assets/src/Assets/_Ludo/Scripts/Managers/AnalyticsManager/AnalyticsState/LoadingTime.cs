using UniRx;
using UnityEngine;

/// <summary>
/// Seconds the app spent in the loader: from the SPLASH event until the GAME_LAUNCH event.
/// </summary>
public class LoadingTime : EventProperty
{
    private float _splashTime;
    private float _loadingTime;

    public LoadingTime(AnalyticsState state)
    {
        _splashTime = 0f;
        _loadingTime = 0f;

        state.AnalyticsEventsForEventPropertyBeforeEvent
            .Do(value =>
            {
                switch (value)
                {
                    case eAnalyticsEvent.SPLASH:
                        _splashTime = Time.realtimeSinceStartup;
                        break;
                    case eAnalyticsEvent.GAME_LAUNCH:
                        _loadingTime = Time.realtimeSinceStartup - _splashTime;
                        break;
                }
            })
            .Subscribe();
    }

    public object GetValue()
    {
        return _loadingTime;
    }
}
