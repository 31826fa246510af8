/*
 * Provides shared color and title lookup tables for the game's text and UI, plus a few helpers.
 * ColorPicker stores hex color strings and wraps text in Unity rich-text color tags. Condition is
 * a serializable record of four fields. DataBase holds title tables and ascending threshold
 * arrays. Its title lookups scan those thresholds from the top to pick a tier, then scale that
 * tier onto the shared powerTitleColors palette. DataBase also exposes a lazily created instance
 * that carries an event list, and a builder for small random events.
 */
using UnityEngine;
using System.Collections.Generic;

public class ColorPicker {
	//locations, characters, events, wugong, items colors
	public static string colorLocation = "#e81b30";
	public static string colorWugong = "#b7bcfa";
	public static string colorItem = "#a7f1a7";
	public static string colorNPC = "#89FDF9";
	public static string colorEvent = "#f7b2f2";
	public static string colorEnemy = "#db665c";
	public static string colorMore = "#f99c04";

	//stats colors
	public static string colorHp  = "#FF0005";
	public static string colorGreenHp = "#10B467";
	public static string colorMp  = "#08AAE0";

	//title grade colors
	public static string[] colorTiers = new string[]{
		"#ffffff", //white
		"#f2f2f2", //gray
		"#99ffcc", //green
		"#3399ff", //blue
		"#cc00cc", //purple
		"#ffe066", //gold
		"#ff471a"//red
	};

	/// <summary>
	/// Parallel to colorTiers: index 0 is the lowest tier and 6 the highest, and only the red entry
	/// differs.
	/// </summary>
	public static string[] colorTitleTiers = new string[]{
		"#ffffff", //white
		"#f2f2f2", //gray
		"#99ffcc", //green
		"#3399ff", //blue
		"#cc00cc", //purple
		"#ffe066", //gold
		"#FF0D0D" //red
	};

	/// <summary>
	/// The border, outline and text tier arrays use the same seven-step index, so one tier number
	/// selects matching colors across all of them.
	/// </summary>
	public static string[] borderColorTiers = new string[]{
		"#ffffff", //white
		"#000000", //gray
		"#007c22", //green
		"#0043e1", //blue
		"#cc00cc", //purple
		"#a6a900", //gold
		"#ab0005" //red
	};

	public static string[] borderOutlineColorTiers = new string[]{
		"#ffffff", //white
		"#808080", //gray
		"#31f033", //green
		"#4d9fff", //blue
		"#fba3ff", //purple
		"#fff22d", //gold
		"#ff959c" //red
	};

	public static string[] tierTextColor = new string[]{
		"#ffffff", //white
		"#ffffff", //gray
		"#31f033", //green
		"#4d9fff", //blue
		"#fba3ff", //purple
		"#fff22d", //gold
		"#ff959c" //red
	};


	public static string[] nameCardTierColor = new string[]{
		"#ffffff", //white
		"#ffffff", //gray
		"#31f033", //green
		"#4d9fff", //blue
		"#fd34e4", //purple
		"#fff22d", //gold
		"#ff0000" //red
	};


	/// <summary>
	/// Any tier of 7 or more falls back to white at index 0 instead of going past the array end.
	/// </summary>
	public static string getColorFromTier(int tier){
		if(tier<colorTiers.Length){
			return colorTiers[tier]; 
		}
		return colorTiers[0];
	}

	public static string colorHeadSelectBkg = "#8d8d8d";
	public static string colorHeadSelectPickF = "#FF9DA7";
	public static string colorHeadSelectPickM = "#65A1CA";
	public static string colorLightGray = "#C2C2C2";
	public static string colorButtonHighlightText = "#cc0000";
	public static string colorWhite = "#ffffff";

	public static string colorCriticalTextColor = "#ffff00";
	public static string colorMissTextColor = "#7ffaff";
	public static string colorGrey = "#DEDEDE";

	public static string colorLightBlue = "#89fdf9";

	/// <summary>
	/// Eight hex digits: the last pair is the alpha channel, which Unity rich text accepts in
	/// #RRGGBBAA form.
	/// </summary>
	public static string colorLightYellowAlpha = "#ffd87299";
	public static string colorDamageRed = "#ff6280";
	public static string colorQiYellow = "#f8ff3b";

	/// <summary>
	/// These entries carry an explicit ff alpha, unlike the six-digit tier arrays.
	/// </summary>
	public static string[] battleButtonColorTiers = new string[]{"#ffffffff",	//white
		"#ffffffff",	//grey
		"#BAFFACff",	//green
		"#ACE7FFff",	//blue
		"#F090FFff",	//purple
		"#FFEE90ff",	//gold
		"#FF909Bff"	//red
	};

	/// <summary>
	/// Uses the same fallback as getColorFromTier: tier 7 or above returns the white entry.
	/// </summary>
	public static string getBattleButtonColorFromTier(int tier){
		if(tier<battleButtonColorTiers.Length){
			return battleButtonColorTiers[tier]; 
		}
		return battleButtonColorTiers[0];
	}

	/// <summary>
	/// Like the other prefix getters, this returns only the opening tag, so the caller must append
	/// getColorEnd after the text.
	/// </summary>
	public static string getLocationColorPrefix(){


		return "<color="+ colorLocation +">";
	}

	public static string getWugongColorPrefix(){
		return "<color="+ colorWugong +">";
	}

	public static string getItemColorPrefix(){
		return "<color="+ colorItem +">";
	}

	public static string getNPCColorPrefix(){
		return "<color="+ colorNPC +">";
	}

	public static string getEventColorPrefix(){
		return "<color="+ colorEvent +">";	
	}

	public static string getEnemyColorPrefix(){
		return "<color="+ colorEnemy +">";	
	}

	public static string getMoreColorPrefix(){
		return "<color="+ colorMore  +">";	
	}

	public static string getColorEnd(){
		return "</color>";
	}
	/// <summary>
	/// Builds the opening and closing tags in one call; for example, ("x", "#ffffff") gives
	/// "&lt;color=#ffffff&gt;x&lt;/color&gt;".
	/// </summary>
	public static string getRichTextWithColor(string text, string color){
		return "<color="+ color +">"+text+"</color>";
	}

	/// <summary>
	/// Scales level onto the seven tier indexes by integer division. For example, level 5 with
	/// maxLevel 10 gives 30/10 = 3 (blue), and level equal to maxLevel gives 6 (red).
	/// </summary>
	public static string GetEffectColorFromScale (int level, int maxLevel)
	{
		int tierIndex = level * 6 / maxLevel;
		return tierTextColor [tierIndex];
	}
}

[System.Serializable]
public class Condition{
	public const int C_S = 1, C_R = 2, C_AS = 3, C_AP = 4, C_AF = 5, C_MEN = 6, C_CLOSE = 7, C_FRIEND = 8, C_ITEM = 9, C_STORAGE = 10, C_HIDDEN = 11;
	public const int CA_B = 1, CA_I = 2, CA_G = 3, CA_W = 4, CA_S = 5, CA_HP = 6, CA_MP = 7;
	public const int CAP_Q = 11, CAP_Z = 12, CAP_D = 13, CAP_J = 14, CAP_Qi = 15, CAP_A = 16;
	public int type = 1;
	public int attrType = 1;
	public bool requireBigger = true;
	public int attrValue = 0;

	public Condition(int localType, int localAttrType, bool localRequireBigger, int localAttrValue){
		type = localType;
		attrType = localAttrType;
		requireBigger = localRequireBigger;
		attrValue = localAttrValue;
	}
	/// <summary>
	/// The parameterless constructor keeps the field defaults, so such a Condition has type 1,
	/// attrType 1, requireBigger true and attrValue 0.
	/// </summary>
	public Condition(){

	}
}

//start datatable for all the original game infos
public class DataBase{
	/// <summary>
	/// Instance data, so the list is shared only through the object returned by Instance().
	/// </summary>
	public List<Event> eventList = new List<Event>();
	private static DataBase database;	
	/// <summary>
	/// Creates the object on the first call and returns that same object on every later call.
	/// </summary>
	public static DataBase Instance(){
		if (database == null) 
			database = new DataBase(); 
		return database; 
	}

	public static string[] endingNames = new string[]{
		"日出东方",
		"风清月朗",
		"剑指天下",
		"我自逍遥",
		"成人之美",
		"天下第一",
		"云淡风轻",//七
		"福地洞天",//八
		"刀亦有情",
		"鸳鸯不羡",//十
		"剑神一笑",//十一
		"天外飞仙",
		"前路莫愁",//十三
		"碧海潮生",//十四
		"玄武当兴",
		"华藏金顶"
	};

	//rep title, in ascending order of rep requirement
	public static string[] repTitles = new string[]{
		"初入江湖",
		"默默无闻",
		"声名不显",
		"略有耳闻",
		"声明鹊起",
		"远近闻名",
		"名声大噪",
		"如雷贯耳",
		"赫赫有名",
		"德高望重",
		"名震天下",
		"名流千古"};
	/// <summary>
	/// Entry i is the minimum reputation for repTitles[i]. Both arrays have 12 entries and must
	/// stay the same length and ascending, because getReputationTitle scans them together.
	/// </summary>
	public static int[] repTierValues = new int[]{200,500,1000,1500,2500,4000,5000,7000,10000,15000,20000,40000};

	public static string[] moneyTitles = new string[]{
		"身无分文",
		"一贫如洗",
		"捉襟见肘",
		"自给自足",
		"省用足财",
		"年年有余",
		"小有积蓄",
		"积少成多",
		"财大气粗",
		"家财万贯",
		"富甲一方",
		"富可敌国"};
	/// <summary>
	/// Entry i is the minimum money for moneyTitles[i]. Both arrays have 12 entries and are read
	/// together by getMoneyTitle.
	/// </summary>
	public static int[] moneyTierValues = new int[]{200,500,1000,1500,2500,4000,5000,7000,10000,15000,20000,40000};

	public static int[] PVPDailyRewardTier = new int[]{50,700,900,1100,1300,1650};
	public static int[] PVPSeasonRewardTier = new int[]{1000,5000,6000,8000,9000,11000};

	public static string[] powerTitle = new string[]{ 
		"不入流","从九品下", "从九品上", "正九品下", "正九品上",
		"从八品下", "从八品上", "正八品下", "正八品上",
		"从七品下", "从七品上", "正七品下", "正七品上",
		"从六品下", "从六品上", "正六品下", "正六品上",
		"从五品下", "从五品上", "正五品下", "正五品上",
		"从四品下", "从四品上", "正四品下", "正四品上",
		"从三品下", "从三品上", "正三品下", "正三品上",
		"从二品下", "从二品上", "正二品下", "正二品上",
		"从一品下", "从一品上", "正一品下", "正一品上",
		"超凡","入圣","绝顶","绝世","至道", "无敌"};

	/// <summary>
	/// There are 43 colors, one per powerTitle entry. Both title getters also rescale their own
	/// tiers onto this full 0 to 42 range.
	/// </summary>
	public static string[] powerTitleColors = new string[]{ 
		"#ffffff","#ccffcc","#ccffcc",
		"#99ff99","#99ff99",
		"#66ff66", "#66ff66",
		"#33cc33","#33cc33",
		"#009933","#009933",
		"#ccffff","#ccffff",
		"#0099ff","#0099ff",
		"#0099ff","#0099ff",
		"#3399ff","#3399ff",
		"#66ccff","#66ccff",
		"#00ffff","#00ffff",
		"#66ffff","#66ffff",
		"#ffccff","#ffccff",
		"#ff66ff","#ff66ff",
		"#cc66ff","#cc66ff",
		"#cc33ff","#cc33ff",
		"#ff00ff","#ff00ff",
		"#cc0099","#cc0099",
		"#ffff99","#ffff00",
		"#ffcc66","#ff9900","#ff6600","#ff3300"};

	public static string[] friendShipTitles = new string[]{
		"一面之缘",
		"不过尔尔",
		"泛泛之交",
		"平淡无奇",
		"有来有往",
		"志同道合",
		"患难与共",
		"肝胆相照",
		"两肋插刀",
		"生死与共"
	};

	public static string[] menpaiShortNames = new string[]{
		"华山", 
		"少林",
		"丐帮",
		"唐门",
		"慕容",
		"古墓",
		"逍遥",
		"日月" 
	};

	/// <summary>
	/// These forward to ColorPicker and return only an opening tag, which the caller closes with
	/// ColorPicker.getColorEnd.
	/// </summary>
	public static string getNPCColor(){
		return ColorPicker.getNPCColorPrefix();
	}

	public static string getWugongColor(){
		return ColorPicker.getWugongColorPrefix();
	}

	public static string getLocationColor(){
		return ColorPicker.getLocationColorPrefix();
	}

	public static string getEventColor(){
		return ColorPicker.getEventColorPrefix();
	}

	public static string getItemColor(){
		return ColorPicker.getItemColorPrefix();
	}

	public static string getEnemeyColor(){
		return ColorPicker.getEnemyColorPrefix();
	}

	//Event generation methods start from here
	public static Event MakeEvent(){
		Event evt = new Event();
		// Random.Range with int arguments excludes the upper bound, so the id is -3 to -1.
		evt._eventId = Random.Range(-3, 0);
		 switch (evt._eventId) {
		case -3:
			evt._eventDisplayString = "回家咯！！！";
			break;
		case -2:
			evt._eventDisplayString = "闯江湖去也！！！";
			break;
		case -1:
			evt._eventDisplayString = "桌上有张纸，写着： 回来拿点盘缠，接着出门去！！";
			break;
		default:
			break;
		}
		return evt;
	}

	//Event triggering methods start here
	public static void TriggerEvent(Event localEvent, PlayerData player){
		
	}

	public static string[] dragonNames = new string[]{ 
		"椒图","狻猊","睚眦","蚣蝮", "狴犴", "蒲牢", "螭吻","霸下"
	};
	public static string[] dragonEnhanceTexts = new string[]{ 
		"王陵敌人暴击率 +",
		"王陵敌人三路闪避 +", 
		"王陵敌人三路减免 +",
		"王陵敌人全部伤害 +",
		"王陵敌人内力上限 +", 
		"王陵敌人每秒内力回复 +", 
		"王陵敌人气血上限 +", 
		"王陵敌人武功冷却 -"
	};

	/// <summary>
	/// Indexed in parallel with dragonNames and dragonEnhanceTexts, eight entries each.
	/// </summary>
	public static float[] dragonEnhanceValues = new float[]{
		0.1f, 
		0.1f, 
		0.1f,
		0.2f,
		0.3f,
		40f,
		0.3f,
		0.15f	
	};

	/// <summary>
	/// Scans the thresholds from highest to lowest and stops at the first one money reaches. For
	/// example, money 3000 stops at 2500 (i=4), and its color index is 4*42/11 = 15. Money below
	/// 200 keeps the default title and tier 0, which are the same as entry 0.
	/// </summary>
	public static string getMoneyTitle(int money, bool hasColor){
		string res = "身无分文";
		int tier = 0;
		for(int i = moneyTierValues.Length-1;i>= 0;i--){
			if(money>=moneyTierValues[i]){
				res = moneyTitles[i];
				tier = i;
				break;
			}
		}
		if(hasColor){
			int colorIndex = (tier*(powerTitleColors.Length-1))/(moneyTierValues.Length-1);
			return ColorPicker.getRichTextWithColor(res,powerTitleColors[colorIndex]);
		}else{
			return res;
		}
	}


	/// <summary>
	/// Works like getMoneyTitle. For example, reputation 10000 stops at i=8, and its color index is
	/// 8*42/11 = 30. The top tier 11 maps to 42, the last palette color.
	/// </summary>
	public static string getReputationTitle(int reput, bool hasColor){
		string res = "初入江湖";
		int tier = 0;
		for(int i = repTierValues.Length-1;i>= 0;i--){
			if(reput>=repTierValues[i]){
				res = repTitles[i];
				tier = i;
				break;
			}
		}
		if(hasColor){
			int colorIndex = (tier*(powerTitleColors.Length-1))/(repTierValues.Length-1);
			return ColorPicker.getRichTextWithColor(res,powerTitleColors[colorIndex]);
		}else{
			return res;
		}
	}

	public static string[] subStoryTitles = new string[]{
		"江湖笑","雁门道",
		"靖康桥","风雨摇",
		"多情刀", "剑神啸"
		,"终身恼","红尘了"
	};
}
