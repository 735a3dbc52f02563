// Stand-in of the LeanTween plug-in: real tweens on the engine stand-in's clock; see README.md.
public enum LeanTweenType
{
	linear, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
	easeInSine, easeOutSine, easeInOutSine, easeInBack, easeOutBack, easeInOutBack
}

public enum TweenAction
{
	NONE, MOVE, MOVE_LOCAL, MOVE_LOCAL_X, MOVE_LOCAL_Y, SCALE, ROTATE_Z, ROTATE_AROUND_LOCAL,
	ALPHA, TEXT_ALPHA, CALLBACK, CALLBACK_COLOR, VALUE3
}
