using UniRx;
using UnityEngine;

/// <summary>
/// Whether autoplay is on in the current game, and the seconds it has been on since the game started.
/// </summary>
public class AutoplayGameStatus : EventProperty
{
    private bool _autoplayOn;
    private float _autoplayStart;
    private float _autoplayTime;

    public AutoplayGameStatus(AnalyticsState state)
    {
        _autoplayOn = false;
        _autoplayTime = 0f;

        state.AnalyticsEventsForEventPropertyBeforeEvent
            .Do(value =>
            {
                switch (value)
                {
                    case eAnalyticsEvent.GAME_START:
                        _autoplayOn = false;
                        _autoplayTime = 0f;
                        break;
                    case eAnalyticsEvent.AUTOPLAY_STARTED:
                        SetAutoplay(true);
                        break;
                    case eAnalyticsEvent.AUTOPLAY_STOPPED:
                    case eAnalyticsEvent.GAME_COMPLETED:
                    case eAnalyticsEvent.GAME_QUIT:
                    case eAnalyticsEvent.APP_QUIT:
                        SetAutoplay(false);
                        break;
                }
            })
            .Subscribe();
    }

    private void SetAutoplay(bool state)
    {
        if (!_autoplayOn && state)
        {
            _autoplayStart = Time.realtimeSinceStartup;
        }
        else if (_autoplayOn && !state)
        {
            _autoplayTime += Time.realtimeSinceStartup - _autoplayStart;
        }
        _autoplayOn = state;
    }

    /// <returns> Seconds autoplay was on in the current game</returns>
    public long GetTotalAutoplayTime()
    {
        float total = _autoplayTime;
        if (_autoplayOn)
        {
            total += Time.realtimeSinceStartup - _autoplayStart;
        }
        return (long)total;
    }

    public object GetValue()
    {
        return _autoplayOn;
    }
}
