using System;
using System.Linq;
using Xunit;

public class GameDataTests
{
	[Fact]
	public void LoadReadsEverythingStartAndANewProfileNeed()
	{
		var data = new GameData();
		data.Load();

		Assert.Equal(Enum.GetValues(typeof(ETrophyType)).Length - 1, data.XMLtrophiesData.Count);
		Assert.DoesNotContain(ETrophyType.None, data.XMLtrophiesData.Keys);
		Assert.Equal("flag", data.UpgradesList.Last());
		Assert.Equal(MatchConsts.LEVELS_COUNT, data.Scores.Count);
		Assert.Equal(MatchConsts.LEVELS_COUNT, data.Moves.Count);
		Assert.Equal(MatchConsts.LEVELS_COUNT, data.XMLfakePointsData.Count);
		Assert.All(data.XMLfakePointsData, f => Assert.Equal(Consts.FAKE_ACCAUNTS_COUNT, f.Percentages.Count));
		Assert.Equal(Enum.GetValues(typeof(GameData.PowerUpType)).Length - 1, data.XMLPowerUpData.Count);
		Assert.True(data.XMLItemsData.ItemsData[GameData.ItemType.gold_nugget].IsCanSell);
		Assert.True(data.XMLdialogsData.ContainsKey("Finley") && data.XMLIntroOutroData.ContainsKey("intro"));
	}
}
