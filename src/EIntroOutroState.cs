/// <summary>
/// Intro and outro progress, each either still needed or already shown.
/// </summary>
public enum EIntroOutroState
{
    IntroNeeded,
    IntroShowed,
    OutroNeeded,
    OutroShowed
}
