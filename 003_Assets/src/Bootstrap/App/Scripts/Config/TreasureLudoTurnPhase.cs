using System;

[Serializable]
public enum TreasureLudoTurnPhase {
	DICE_ROLL,
	MOVE_PEG
}
