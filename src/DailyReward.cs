using System;

/// <summary>
/// Данные о награде за 1 из 30 дней
/// </summary>
[Serializable]
public class DailyReward
{
    /// <summary>
    /// One day's reward entry, kept with the player's reward list.
    /// </summary>
    public int DayNum;
    public GameData.DailyRewardType RewardType;
    public GameData.PowerUpType PowerUpType;
    public int Amount;
    /// <summary>
    /// количество сколько раз НАДО собрать награду (сколько могли...)
    /// </summary>
    public int Collected;

    public override string ToString()
    {
        // Lists every field, including Collected, on one line.
        return string.Format("DayNum={0}, RewardType={1}, PowerUpType={2}, Amount={3}, Collected={4}",
            DayNum, RewardType, PowerUpType, Amount, Collected);
    }
}
