using System;
using System.Collections.Generic;
using TeldaLio;

/// <summary>
/// The betting ladder of each mode and the bet chosen on it, and the reward ratio of each player setup; all from
/// CoMa (tagged by the mode's card name), with these defaults where CoMa has none.
/// </summary>
public class WalletManager
{
    private static WalletManager _Instance = null;

    public static Currency currencyType = Currency.COIN;

    public static List<long> DEFAULT_BETTING_LADDER = new List<long> { 50, 100, 250, 500, 1000, 2500, 5000 };
    public static double DEFAULT_REWARD_RATIO_2P = 1.8;
    public static double DEFAULT_REWARD_RATIO_4P = 3.6;

    private Dictionary<ModesState.Modes, int> SelectedBetIndex = new Dictionary<ModesState.Modes, int>();

    private WalletManager()
    {
    }

    public static WalletManager getInstance()
    {
        if (_Instance == null)
        {
            _Instance = new WalletManager();
        }
        return _Instance;
    }

    private CoMaClient GetComa()
    {
        return CoMaClient.getInstance(UniversalStaticConfiguration.getInstance());
    }

    public List<long> GetBettingLadder(ModesState.Modes mode)
    {
        List<long> ladder = GetComa().Get<List<long>>(ComaStrings.BETTING_LADDER, ComaStrings.GameModeToComaMode(mode), null);
        if (ladder == null || ladder.Count == 0)
        {
            ladder = GetComa().Get<List<long>>(ComaStrings.BETTING_LADDER, string.Empty, null);
        }
        if (ladder == null || ladder.Count == 0)
        {
            ladder = DEFAULT_BETTING_LADDER;
        }
        return ladder;
    }

    // The lowest step of the ladder that is offered (CoMa's betting window).
    public int GetMinBetAmountIndex(ModesState.Modes mode)
    {
        int index = GetComa().Get<int>(ComaStrings.INDEX_BETTING_WINDOW, ComaStrings.GameModeToComaMode(mode), 0);
        return Math.Max(0, Math.Min(index, GetBettingLadder(mode).Count - 1));
    }

    private int GetSelectedIndex(ModesState.Modes mode)
    {
        int index;
        if (!SelectedBetIndex.TryGetValue(mode, out index))
        {
            index = GetMinBetAmountIndex(mode);
            SelectedBetIndex[mode] = index;
        }
        return index;
    }

    public void SetNextBetAmountIndex(ModesState.Modes mode)
    {
        SelectedBetIndex[mode] = Math.Min(GetSelectedIndex(mode) + 1, GetBettingLadder(mode).Count - 1);
    }

    public void SetPreviousBetAmountIndex(ModesState.Modes mode)
    {
        SelectedBetIndex[mode] = Math.Max(GetSelectedIndex(mode) - 1, GetMinBetAmountIndex(mode));
    }

    // The bet chosen on the ladder of the current mode.
    public long GetCurrentSelectedAmount()
    {
        return GetSelectedAmount(LPUnidux.LPStore.State.Mode.CurrentMode);
    }

    private long GetSelectedAmount(ModesState.Modes mode)
    {
        return GetBettingLadder(mode)[GetSelectedIndex(mode)];
    }

    public double GetRewardRatio(PlayerSetTypeState.PlayerSetupType playerSetupType, ModesState.Modes mode)
    {
        bool isFourPlayer = playerSetupType == PlayerSetTypeState.PlayerSetupType.FOUR_PLAYER;
        string key = isFourPlayer ? ComaStrings.REWARD_RATIO_4P : ComaStrings.REWARD_RATIO_2P;
        double fallback = isFourPlayer ? DEFAULT_REWARD_RATIO_4P : DEFAULT_REWARD_RATIO_2P;
        double ratio = GetComa().Get<double>(key, ComaStrings.GameModeToComaMode(mode), -1);
        if (ratio <= 0)
        {
            ratio = GetComa().Get<double>(key, string.Empty, fallback);
        }
        return ratio;
    }

    // What the winner gets for the bet chosen for the mode.
    public long GetRewardAmount(PlayerSetTypeState.PlayerSetupType playerSetupType, ModesState.Modes mode)
    {
        return (long)Math.Round(GetSelectedAmount(mode) * GetRewardRatio(playerSetupType, mode));
    }
}
