using System;

[Serializable]
public enum ShortLudoTurnPhase {
	DICE_ROLL,
	MOVE_PEG
}
