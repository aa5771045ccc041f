/// <summary>
/// Why coins are credited (sent to the wallet server as the reward type), and whether the hourly ad reward can
/// be claimed now (Available) or not yet (NotAvailable).
/// </summary>
public enum RewardState
{
    Available,
    NotAvailable,
    FirstTime,
    ShareReward,
    ReportAbuseReturn
}
