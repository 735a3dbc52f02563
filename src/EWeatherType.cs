/// <summary>
/// Weather kinds from Normal (0) to Sun; None is -1.
/// </summary>
public enum EWeatherType
{
    None = -1,
    Normal,
    Fog,
    Rain,
    HeavyRain,
    Sun
}
