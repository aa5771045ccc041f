using System;
using TeldaLio;
using UniRx;
using UnityEngine;

/// <summary>
/// Small helpers the screens and the board share: clock and epoch conversions, countdown timers, sprites from
/// textures and bytes, player names as the chat and the board show them, url checks.
/// </summary>
public static class Utilities
{
    public static int DEFAULT_PLAYER_NAME_LENGTH = 10;
    public static string NAME_ELLIPSIS = "..";
    public static string SELF_NAME_SUFFIX = " (You)";

    // The device clock, in epoch seconds.
    public static long LocalCurrentEpochInSeconds()
    {
        return TimeManager.CurrentTimeStamp();
    }

    // The server's clock as last synced by a network answer, else the device clock, in epoch seconds.
    public static long CurrentEpochInSeconds()
    {
        if (TimeManager.Instance != null)
        {
            long serverTime = TimeManager.Instance.GetTimeBasedOnLastServerTime();
            if (serverTime != -1)
            {
                return serverTime;
            }
        }
        return LocalCurrentEpochInSeconds();
    }

    public static long EpochInSecondsForUtcDateTime(DateTime dateTime)
    {
        return TimeManager.ConvertToEpoch(dateTime.ToUniversalTime());
    }

    public static DateTime LocalDateTimeFromEpochInSeconds(long epochSeconds)
    {
        return DateTimeOffset.FromUnixTimeSeconds(epochSeconds).LocalDateTime;
    }

    // A duration in seconds as mm:ss, or hh:mm:ss from an hour up.
    public static string ParseAndFormatEpochTime(long seconds)
    {
        if (seconds < 0)
        {
            seconds = 0;
        }
        TimeSpan time = TimeSpan.FromSeconds(seconds);
        if (time.TotalHours >= 1)
        {
            return string.Format("{0:D2}:{1:D2}:{2:D2}", (int)time.TotalHours, time.Minutes, time.Seconds);
        }
        return string.Format("{0:D2}:{1:D2}", time.Minutes, time.Seconds);
    }

    // Counts down from seconds to 0, one tick a second, telling onTick the time left as text; completes at 0.
    public static IObservable<long> CreateTimer(long seconds, Action<string> onTick)
    {
        if (seconds < 0)
        {
            seconds = 0;
        }
        return Observable.Timer(TimeSpan.Zero, TimeSpan.FromSeconds(1))
            .Take((int)seconds + 1)
            .Select(tick => seconds - tick)
            .Do(left => onTick(ParseAndFormatEpochTime(left)));
    }

    // Runs onStart now and onEnd after the given seconds; disposing the answer cancels onEnd.
    public static IDisposable StartAndEndTimerActions(Action onStart, Action onEnd, float seconds)
    {
        onStart();
        return Observable.Timer(TimeSpan.FromSeconds(seconds)).Subscribe(_ => onEnd());
    }

    public static string FormattedAudioChatName(string name, bool isSelf = false)
    {
        string formatted = name == null ? string.Empty : name.Trim();
        int maxLength = CoMaClient.getInstance(UniversalStaticConfiguration.getInstance())
            .Get<int>(ComaStrings.PLAYER_NAME_LENGTH_TAG, string.Empty, DEFAULT_PLAYER_NAME_LENGTH);
        if (maxLength > 0 && formatted.Length > maxLength)
        {
            formatted = formatted.Substring(0, maxLength) + NAME_ELLIPSIS;
        }
        if (isSelf)
        {
            formatted += SELF_NAME_SUFFIX;
        }
        return formatted;
    }

    public static bool CheckValidUrl(string url)
    {
        Uri uri;
        return !string.IsNullOrEmpty(url)
            && Uri.TryCreate(url, UriKind.Absolute, out uri)
            && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
    }

    public static Sprite GetSpriteFromTexture(Texture2D texture, int width, int height)
    {
        if (texture == null)
        {
            return null;
        }
        return Sprite.Create(texture, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
    }

    // A sprite from encoded image bytes (PNG or JPG).
    public static Sprite GetSpriteForByte(byte[] imageBytes, int height, int width)
    {
        if (imageBytes == null || imageBytes.Length == 0)
        {
            return null;
        }
        Texture2D texture = new Texture2D(width, height);
        texture.LoadImage(imageBytes);
        return GetSpriteFromTexture(texture, texture.width, texture.height);
    }

    public static Texture2D TextureFromSprite(this Sprite sprite)
    {
        if (sprite == null)
        {
            return null;
        }
        return sprite.texture;
    }

    // The number of players of the chosen setup (0 while none is chosen).
    public static int GetPlayerCount()
    {
        switch (LPUnidux.LPStore.State.PlayerSetupType.CurrentPlayerSetupType)
        {
            case PlayerSetTypeState.PlayerSetupType.TWO_PLAYER:
                return 2;
            case PlayerSetTypeState.PlayerSetupType.THREE_PLAYER:
                return 3;
            case PlayerSetTypeState.PlayerSetupType.FOUR_PLAYER:
                return 4;
            case PlayerSetTypeState.PlayerSetupType.CREATE_PRIVATE:
            case PlayerSetTypeState.PlayerSetupType.JOIN_PRIVATE:
                return LPUnidux.LPStore.State.Choice.JoinedPeopleCount;
            default:
                return 0;
        }
    }

    // Restarts the app the way the device does (the Android side relaunches it).
    public static void RestartGame()
    {
        MiviVo.Info("Restarting the game");
        AndroidUnityBridge.getInstance().RestartGame();
    }

    // Rotates the array in place by shift places: element i takes the value that was at i + shift.
    public static void Cycle<T>(T[] array, int shift)
    {
        if (array == null || array.Length == 0)
        {
            return;
        }
        int count = array.Length;
        int offset = ((shift % count) + count) % count;
        T[] copy = (T[])array.Clone();
        for (int i = 0; i < count; i++)
        {
            array[i] = copy[(i + offset) % count];
        }
    }
}
