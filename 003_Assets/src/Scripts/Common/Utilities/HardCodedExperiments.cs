/// <summary>
/// Fixed string keys for the smart-bot and dice-bias experiments and their amplitude settings, plus
/// integer flag values: 0 disables and 1 enables.
/// </summary>
public static class HardCodedExperiments
{
    public static string SMART_BOT = "smart_bot_exp_hard";
    public static string DICE_BIAS = "dice_bias_exp_hard";
    
    public static string SMART_BOT_AMPLITUDE = "smart_bot_amplitude_hard";
    public static string DICE_BIAS_AMPLITUDE = "dice_bias_amplitude_hard";
    
    public static class Values
    {
        public static int SMART_BOT_DISABLE = 0;
        public static int DICE_BIAS_DISABLE = 0;
        public static int SMART_BOT_ENABLE = 1;
        public static int DICE_BIAS_ENABLE = 1;
    }
}
