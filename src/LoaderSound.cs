/*
 * Static helpers that load battle and UI sound clips from Resources by fixed path, each call doing
 * a fresh Resources.Load and returning the AudioClip, or null when Unity finds no asset at that
 * path. The three id maps turn a 1-based id into the numeric suffix of a clip name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoaderSound {
    /// <summary>
    /// Index id-1 gives the clip suffix, so ids 3, 4 and 5 all share FireSkill_3; for id 6, index 5
    /// holds 4 and the path becomes SoundFx/Battle/FireSkill_4.
    /// </summary>
    public static int[] FireSkillIdMap = { 1, 2, 3, 3, 3, 4 };

    /// <summary>
    /// Same contents as DamageIdMap: ids 1, 2 and 5 map to suffix 1, and ids 3, 4 and 6 map to
    /// suffix 2.
    /// </summary>
    public static int[] CombatIdMap = { 1, 1, 2, 2, 1, 2 };

    public static int[] DamageIdMap = { 1, 1, 2, 2, 1, 2 };

    public static AudioClip LoadFireSkillSoundById(int id) {
        AudioClip clip = null;
        // Ids outside 1..6 would index past the six-entry map, so they return null before any
        // load.
        if (id < 1 || id > 6) {
            return null;
        }

        clip = (AudioClip)Resources.Load("SoundFx/Battle/FireSkill_" + FireSkillIdMap[id - 1]);

        return clip;
    }

    public static AudioClip LoadCombatSoundById(int id) {
        AudioClip clip = null;
        clip = (AudioClip)Resources.Load("SoundFx/Battle/Combat_" + CombatIdMap[id - 1]);
        return clip;
    }

    public static AudioClip LoadDamageSoundById(int id) {
        AudioClip clip = null;
        clip = (AudioClip)Resources.Load("SoundFx/Battle/Damage_" + DamageIdMap[id - 1]);
        return clip;
    }

    public static AudioClip LoadSpecialSoundById(int id) {
        AudioClip clip = null;
        clip = (AudioClip)Resources.Load("SoundFx/Battle/Special_1");
        return clip;
    }

    public static AudioClip LoadDiceSound() {
        AudioClip clip = null;
        clip = (AudioClip)Resources.Load("SoundFx/UI/ui_roll");
        return clip;
    }

    public static AudioClip LoadBreakthroughSound(bool success) {
        AudioClip clip = null;
        if (success) {
            clip = (AudioClip)Resources.Load("SoundFx/UI/breakthrough_success");
        } else {
            clip = (AudioClip)Resources.Load("SoundFx/UI/breakthrough_fail");
        }
        return clip;
    }

    public static AudioClip LoadRollingEnd() {
        AudioClip clip = null;
        clip = (AudioClip)Resources.Load("SoundFx/UI/slot_rolling_done");
        return clip;
    }

    public static AudioClip LoadShining() {
        AudioClip clip = null;
        clip = (AudioClip)Resources.Load("SoundFx/UI/ui_shining");
        return clip;
    }

    public static AudioClip LoadMissSound() {
        AudioClip clip = null;
        clip = (AudioClip)Resources.Load("SoundFx/Battle/Miss");
        return clip;
    }

    public static AudioClip LoadButtonSound(bool close) {
        AudioClip clip = null;
        if (close) {
            clip = (AudioClip)Resources.Load("SoundFx/UI/click3");
        } else {
            clip = (AudioClip)Resources.Load("SoundFx/UI/click1");
        }
        return clip;
    }
}
