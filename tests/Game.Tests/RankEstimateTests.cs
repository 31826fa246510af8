using System;
using Xunit;

public class RankEstimateTests
{
	static readonly int[] Range = { 1000, 900, 800, 700, 600, 500, 400, 300, 200, 100, 0 };
	static readonly int[] Top = { 2000, 1900, 1800, 1700, 1600, 1500, 1400, 1300, 1200, 1100 };

	[Fact]
	public void AValueAmongTheTopTenTakesThePlaceOfTheFirstRowItBeats()
	{
		Assert.Equal(1, ApiUtils.GetMyEstimateRank(1950, Range, 100, Top));
		Assert.Equal(0, ApiUtils.GetMyEstimateRank(2500, Range, 100, Top));
	}

	[Fact]
	public void AValueInsideATrunkIsPlacedByItsShareOfThatTrunk()
	{
		Assert.Equal(45, ApiUtils.GetMyEstimateRank(550, Range, 100, Top));
		Assert.Equal(100, ApiUtils.GetMyEstimateRank(-5, Range, 100, Top));
	}

	[Fact]
	public void ABoardOfTwoHundredSpreadsEachTrunkOverItsTwentySlots()
	{
		// 590 stands 18 of 20 steps up the trunk 500..600, whose ranks run 80 to 100.
		Assert.Equal(82, ApiUtils.GetMyEstimateRank(590, Range, 200, Top));
		// 5500..5539 is half way up the trunk 5000..6000: rank 89 or 90, then a step either way.
		int[] wide = Array.ConvertAll(Range, v => v * 10), wideTop = Array.ConvertAll(Top, v => v * 10);
		Assert.InRange(ApiUtils.GetPVPOpponentIndex(5600, wide, 200, wideTop, 0), 88, 91);
	}
}
