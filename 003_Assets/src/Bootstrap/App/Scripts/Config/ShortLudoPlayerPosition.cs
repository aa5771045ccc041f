using System;

[Serializable]
public enum ShortLudoPlayerPosition {
	BOTTOM_LEFT,
	BOTTOM_RIGHT,
	TOP_LEFT,
	TOP_RIGHT
}
