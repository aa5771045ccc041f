using System;

[Serializable]
public enum SimpleLudoTurnPhase {
	DICE_ROLL,
	MOVE_PEG
}
