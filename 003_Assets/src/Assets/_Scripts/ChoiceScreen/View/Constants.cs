/// <summary>
/// The results that CommonUtilities.RequestPermission reports to its callback (1 granted, 2 denied for good).
/// </summary>
public static class Constants
{
    public enum PermissionStatus
    {
        ACCEPTED = 1,
        DENIED_DONT_ASK_AGAIN = 2
    }
}
