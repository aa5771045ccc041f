using TeldaLio;

/// <summary>
/// The wallet as this device last knew it: the balance of each currency, kept in the PersistentDB (the wallet
/// server's answers overwrite it), and the bets placed, for the highest and average bet. A change of the coin
/// balance updates the coin HUD.
/// </summary>
public class PersistentWalletManager
{
    private static PersistentWalletManager _Instance = null;

    public static string WALLET_BALANCE_KEY = "wallet_balance_";
    public static string HIGHEST_BET_KEY = "wallet_highest_bet";
    public static string TOTAL_BET_KEY = "wallet_total_bet";
    public static string BET_COUNT_KEY = "wallet_bet_count";

    private PersistentWalletManager()
    {
    }

    public static PersistentWalletManager getInstance()
    {
        if (_Instance == null)
        {
            _Instance = new PersistentWalletManager();
        }
        return _Instance;
    }

    public long GetCurrency(Currency currency)
    {
        return PersistentDB.getInstance().Get<long>(WALLET_BALANCE_KEY + currency, 0);
    }

    // Adds amount (negative to take) to the balance.
    public void UpdateWallet(Currency currency, long amount)
    {
        UpdateWalletBalance(currency, GetCurrency(currency) + amount);
    }

    // Sets the balance, as the wallet server gave it.
    public void UpdateWalletBalance(Currency currency, long balance)
    {
        PersistentDB.getInstance().Set<long>(WALLET_BALANCE_KEY + currency, balance);
        MiviVo.Info("Wallet: ", currency, " balance is ", balance);
        if (currency == Currency.COIN)
        {
            CoinHudActions.UpdateCoin(balance);
        }
    }

    public void SetLastBetAmount(long betAmount)
    {
        PersistentDB db = PersistentDB.getInstance();
        if (betAmount > GetHighestBetAmount())
        {
            db.Set<long>(HIGHEST_BET_KEY, betAmount);
        }
        db.Set<long>(TOTAL_BET_KEY, db.Get<long>(TOTAL_BET_KEY, 0) + betAmount);
        db.Set<long>(BET_COUNT_KEY, db.Get<long>(BET_COUNT_KEY, 0) + 1);
    }

    public long GetHighestBetAmount()
    {
        return PersistentDB.getInstance().Get<long>(HIGHEST_BET_KEY, 0);
    }

    public long GetAvgBetAmount()
    {
        long count = PersistentDB.getInstance().Get<long>(BET_COUNT_KEY, 0);
        if (count == 0)
        {
            return 0;
        }
        return PersistentDB.getInstance().Get<long>(TOTAL_BET_KEY, 0) / count;
    }
}
