/// <summary>
/// The values DatabaseTitle.getNewTitles compares, copied from the player before rewards are applied.
/// </summary>
public class PlayerCopy
{
	/// <summary>
	/// A snapshot of the values to compare, taken before rewards change the player.
	/// </summary>
	public int silver, reputation, menPaiRep;
	public int bili, qili, gengu, wuxing, shenfa;
	public int quanzhang, zhitui, daofa, jianfa, qimen, anqi;

	/// <summary>
	/// The fields are ints, so later changes to playerData do not alter the copy.
	/// </summary>
	public PlayerCopy(PlayerData playerData)
	{
		silver = playerData.silver;
		reputation = playerData.reputation;
		menPaiRep = playerData.menPaiRep;
		bili = playerData.bili;
		qili = playerData.qili;
		gengu = playerData.gengu;
		wuxing = playerData.wuxing;
		shenfa = playerData.shenfa;
		quanzhang = playerData.quanzhang;
		zhitui = playerData.zhitui;
		daofa = playerData.daofa;
		jianfa = playerData.jianfa;
		qimen = playerData.qimen;
		anqi = playerData.anqi;
	}
}
