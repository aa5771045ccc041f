using UnityEngine;
using static LPUnidux;

public static class PresenterUtils {
	/// <summary>
	/// Each field goes back to NONE through its own dispatch, in this order. The resume flag is
	/// cleared last, outside the store.
	/// </summary>
	public static void ResetGame () {
		// Set the mode to none
		NewSetGameMode.Action modeAction = new NewSetGameMode.Action ();
		modeAction.SelectedMode = ModesState.Modes.NONE;
		LPStore.Dispatch (modeAction);

		// Set the choice back to none
		NewSetGameChoice.Action choiceAction = new NewSetGameChoice.Action ();
		choiceAction.SelectedChoice = ChoiceState.Choices.NONE;
		LPStore.Dispatch (choiceAction);

		// Set the player setup type back to none
		NewSetPlayerSetupType.Action playerSetupTypeAction = new NewSetPlayerSetupType.Action ();
		playerSetupTypeAction.PlayerSetupType = PlayerSetTypeState.PlayerSetupType.NONE;
		LPStore.Dispatch (playerSetupTypeAction);

		NewGameResume.SetShouldResume (false);
	}
}
