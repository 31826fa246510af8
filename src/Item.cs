/*
 * Defines a serializable item with its identity, display text, type, prices and a list of
 * WugongEffect entries that FightMan merges into a fighter's effect map. Equality and the hash
 * code both rest on id alone, so two items with the same id match in lists and hash sets whatever
 * their other fields. ItemEquip is a separate plain set of equipment bonuses, all zero by default.
 */
using OPS.AntiCheat.Attribute;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Item
{
    public const int I_AS4 = 4; // wuxing entryId of a Trophy.T_POWER
    public int id;
    public string name;
    public int tier;
    public string productId;
    public string description;
    public string subName;
    public string statusString;
    public string imagePrefabName;
    public int type;
    public int subType;
    public int exp;
    public float expFactor;

    public bool equipped;
    public bool onDesk;

    public int goldPrice;
    public float cashPrice;
    public int price;

    [ProtectField]
    public int number = 1;

    public List<WugongEffect> effects;
    public bool isBlackMarket = false;

    public Item(int localId, int localType, string localName, string localDescription)
    {
        id = localId;
        type = localType;
        name = localName;
        description = localDescription;

        // Both constructors start with an empty effects list, so the merge in FightMan can read
        // its Count.
        effects = new List<WugongEffect>();
    }

    public Item()
    {
        effects = new List<WugongEffect>();
    }

    /// <summary>
    /// Null and non-Item objects give false; anything else goes to Equals(Item).
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }

        Item objAsItem = obj as Item;
        if (objAsItem == null)
        {
            return false;
        }

        return Equals(objAsItem);
    }

    /// <summary>
    /// Returns id, which keeps the hash consistent with the id-only equality.
    /// </summary>
    public override int GetHashCode()
    {
        return id;
    }

    public bool Equals(Item other)
    {
        if (other == null)
        {
            return false;
        }

        return this.id.Equals(other.id);
    }
}

public class ItemEquip
{
    public int meleeAttack = 0;
    public int magicAttack = 0;
    public int meleeDefense = 0;
    public int magicDefense = 0;

    public float dodgeRate = 0;
    public float accurate = 0;
    public float criticalRate = 0;
    public int hpUp = 0;
    public int mpUp = 0;

    public int quangzhang = 0;
    public int zhitui = 0;
    public int daofa = 0;
    public int jianfa = 0;
    public int qimen = 0;
    public int anqi = 0;

    public int biliUp = 0;
    public int genguUp = 0;
    public int qiliUp = 0;
    public int wuxingUp = 0;
    public int shenfaUp = 0;
}
