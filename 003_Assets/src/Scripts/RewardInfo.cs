/// <summary>
/// A reward to credit to the wallet: its amount and currency.
/// </summary>
public class RewardInfo
{
    public long value;
    public Currency Currency = Currency.COIN;
}
