/*
 * Static helpers for skill effects: one picks which of a Wugong's effects currently applies, the
 * other rolls whether that effect fires.
 */
using UnityEngine;

public class BattleHelper
{
	/// <summary>
	/// Among effects whose getWugongLevel the skill has reached, keeps the highest level, earliest
	/// on ties; returns null if none qualifies.
	/// </summary>
	public static WugongEffect GetWugongValidEffect(Wugong wugong)
    {
        WugongEffect highestLevel = null;
        if(wugong.skillEffect.Count > 0)
        {
            for (int i = 0; i < wugong.skillEffect.Count; i++)
            {
                if(wugong.level >= wugong.skillEffect[i].getWugongLevel)
                {
                    if (highestLevel == null)
                        highestLevel = wugong.skillEffect[i];
                    else if (highestLevel.level < wugong.skillEffect[i].level)
                        highestLevel = wugong.skillEffect[i];
                }
            }
        }
        return highestLevel;
    }

    public static bool IsEffectTriggered(WugongEffect effect)
    {
        bool triggered = false;

        if (effect == null)
            return triggered;

        if (effect.chances != null && effect.chances.Length > 0)
        {
            int effectChance = 0;
            // chances holds percentages by level: {10,20,30} gives 20 at level 2, level 5 runs
            // past the array and falls back to 10, and level 0 or below gives 0.
            if (effect.chances.Length < effect.level)
            {
                effectChance = effect.chances[0];
            }
            else
            {
                if(effect.level > 0)
                    effectChance = effect.chances[effect.level - 1];
            }

            if(effectChance > 0)
            {
                triggered = Random.Range(0, 100) < effectChance;
            }
        }

        return triggered;
    }
}
