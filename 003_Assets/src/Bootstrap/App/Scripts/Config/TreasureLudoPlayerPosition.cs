using System;

[Serializable]
public enum TreasureLudoPlayerPosition {
	BOTTOM_LEFT,
	BOTTOM_RIGHT,
	TOP_LEFT,
	TOP_RIGHT
}
