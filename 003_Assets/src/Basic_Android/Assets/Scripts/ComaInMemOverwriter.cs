using TeldaLio;

/// <summary>
/// Runs once the CoMa config is synced into memory: the game's hard-coded experiments (smart bots, dice biasing),
/// whose defaults Bootstrap keeps in the PersistentDB, are overwritten by the CoMa experiments when CoMa has them;
/// the CoMa mode experiment picks the mode the Classic button starts with (ClassicOrShort).
/// </summary>
public static class ComaInMemOverwriter
{
	private static int NOT_IN_COMA = -1;

	public static void UpdateInMem()
	{
		CoMaClient comaClient = CoMaClient.getInstance(UniversalStaticConfiguration.getInstance());
		Overwrite(comaClient, ComaStrings.COMA_EXPERIMENT_SMART_BOT, HardCodedExperiments.SMART_BOT);
		Overwrite(comaClient, ComaStrings.COMA_EXPERIMENT_DICE_BIAS, HardCodedExperiments.DICE_BIAS);
		int mode = comaClient.Get<int>(ComaStrings.COMA_EXPERIMENT_MODES, string.Empty, NOT_IN_COMA);
		if (mode != NOT_IN_COMA)
		{
			LPUnidux.Dispatch(new ClassicOrShort.Action { ComaSelectedMode = (ModesState.Modes)mode });
			MiviVo.Info("CoMa experiment ", ComaStrings.COMA_EXPERIMENT_MODES, " starts the Classic button with ", (ModesState.Modes)mode);
		}
	}

	private static void Overwrite(CoMaClient comaClient, string comaKey, string persistentKey)
	{
		int value = comaClient.Get<int>(comaKey, string.Empty, NOT_IN_COMA);
		if (value == NOT_IN_COMA)
		{
			return;
		}
		PersistentDB.getInstance().Set(persistentKey, value, true);
		MiviVo.Info("CoMa experiment ", comaKey, " overwrites ", persistentKey, " with ", value);
	}
}
