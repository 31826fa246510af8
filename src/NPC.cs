/*
 * Serializable NPC record with relationship state, level, combat stats, skills and attributes,
 * which FightMan(NPC) turns into a fighter. Like Item, equality and the hash code rest on id
 * alone. NPCLevelUp is a separate set of per-level stat gains with fixed defaults and an empty
 * list of skills to learn.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class NPC
{
    public int id;
    public string name;
    public string description;

    public int friendship;
    public int friendCredit;
    public bool isGenderF = false;
    public bool isSpouse = false;
    public bool isBrother = false;
    /// <summary>
    /// FightMan(NPC) copies this into isPvpEnemey.
    /// </summary>
    public bool friendable;
    public int imageId;

    // just used when load from NPCdatabase
    public int level; // higher the level, higher the base.
    /// <summary>
    /// Added by FightMan(NPC) on top of the rate it derives from bili.
    /// </summary>
    public float criticalRate;
    public int shield;
    public float shieldParryRate;

    public string wugongsString;
    public string qinggongsString;
    public string neigongsString;
    public string supportsString;

    // used when load from NPCDatabase and put the in the temp npc for the fight
    // used when load from menpaiNpc
    public int hp = 100;
    public int hpMax = 100;
    public int mp = 100;
    public int mpMax = 100;
    public int stamina = 10;
    public int staminaMax = 10;
    public int speed = 50;
    public float accurate = 1;

    public string neigongName = "基本内功";
    public string qinggongName = "基本轻功";

    /// <summary>
    /// FightMan(NPC) reads this neigong's growth and bonus values directly when it computes hp and
    /// mp.
    /// </summary>
    public Wugong neigong;
    public Wugong qinggong;
    public Wugong supportWugong;

    public List<Wugong> wugongList;

    public int bili = 1;
    public int gengu = 1;
    public int qili = 1;
    public int wuxing = 1;
    public int shenfa = 1;
    public int quanzhang = 1;
    public int zhitui = 1;
    public int daofa = 1;
    public int jianfa = 1;
    public int qimen = 1;
    public int anqi = 1;

    /// <summary>
    /// A bare NPC has id 1, a fixed default name and an empty skill list, so FightMan can count and
    /// copy its skills.
    /// </summary>
    public NPC()
    {
        id = 1;
        name = "山贼";
        wugongList = new List<Wugong>();

    }

    /// <summary>
    /// Null and non-NPC objects give false; anything else goes to Equals(NPC).
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }

        NPC objAsNPC = obj as NPC;
        if (objAsNPC == null)
        {
            return false;
        }

        return Equals(objAsNPC);
    }

    public override int GetHashCode()
    {
        // Returns id, which keeps the hash consistent with the id-only equality.
        return id;
    }

    public bool Equals(NPC other)
    {
        if (other == null)
        {
            return false;
        }

        return this.id.Equals(other.id);
    }
}

public class NPCLevelUp
{
    public int hp = 50;
    public int hpMax = 50;
    public int mp = 30;
    public int mpMax = 30;
    public int stamina = 5;
    public int staminaMax = 5;
    public int speed = 5;
    public float dodgeRate;
    public float accurate;
    public float criticalRate;

    public int meleeAttack = 10;
    public int magicAttack = 10;
    public int meleeDefense = 10;
    public int magicDefense = 10;

    public int bili = 10;
    public int gengu = 10;
    public int qili = 10;
    public int wuxing = 10;
    public int shenfa = 10;

    public int quanzhang = 10;
    public int zhitui = 10;
    public int daofa = 10;
    public int jianfa = 10;
    public int qimen = 10;
    public int anqi = 10;

    public List<Wugong> learnWugongList = new List<Wugong>();

    public NPCLevelUp()
    {
    }
}
