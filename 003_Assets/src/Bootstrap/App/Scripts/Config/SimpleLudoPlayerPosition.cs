using System;

[Serializable]
public enum SimpleLudoPlayerPosition {
	BOTTOM_LEFT,
	BOTTOM_RIGHT,
	TOP_LEFT,
	TOP_RIGHT
}
