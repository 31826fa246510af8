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
}
