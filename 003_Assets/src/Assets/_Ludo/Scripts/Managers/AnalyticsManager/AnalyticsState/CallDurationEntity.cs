/// <summary>
/// A talk-time checkpoint of the audio chat: the event to log and the call duration (seconds) at which it is due.
/// </summary>
public class CallDurationEntity
{
    public string eventName;
    public long duration;
}
