/*
 * Drives one skill projectile in a battle. Init sets its damage, qi, sounds and starting stop.
 * StartMove pays the mana cost and lets Update move it stop by stop, and running past the far end
 * calls DealDamage. When projectiles from opposite sides meet on the same path, the side 0 one
 * resolves the clash through CheckExtraFight and UpdateBothWugongStatus, which compare qi and
 * apply late effects. Side 0 uses the player fighter and moves forward through the stops, side 1
 * the enemy and moves backward; Init must run before StartMove.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TigerForge;

public class FlyingWugong : MonoBehaviour
{
    public BattleController battleController;
    public float speed = 1f;
    /// <summary>
    /// Stop positions taken from pathStopsHolder in Init; the projectile visits them in order, or
    /// backward when isReverse.
    /// </summary>
    Transform[] targets;
    public PathStopsHolder pathStopsHolder;
    public int path;
    public int side;
    public Transform imageTransform;
    /// <summary>
    /// Index of the stop being approached; stepping past either end of targets triggers DealDamage.
    /// </summary>
    int current;
    float factor = -2.8f;
    public bool isReverse;
    public float rotationSpeed = 1f;
    bool startMove = false;

    /// <summary>
    /// Rolled once in Init, then changed by critical and defense in DealDamage; also read by the
    /// opponent during clashes.
    /// </summary>
    int damage = 0;
    /// <summary>
    /// Mana cost after reduction, paid in StartMove.
    /// </summary>
    int mp = 0;
    bool isCritical = false;
    public WugongEffect lateEffect;
    public Wugong currentWugong;

    /// <summary>
    /// Instance ids of opponents already clashed with, so repeated collision callbacks against the
    /// same object resolve only once.
    /// </summary>
    List<int> alreadyFightObjectIdList = new List<int>();

    public Image wugongQiImage;
    public Image qiBar;
    /// <summary>
    /// maxQi is the qi set in Init, qi what is left after clashes; the bar shows qi / maxQi.
    /// </summary>
    int maxQi = 1;
    int qi = 1;

    public FightMan playerFightMan;
    public FightMan enemyFightMan;



    // Start is called before the first frame update
    void Start()
    {
    }

    /// <summary>
    /// Every collision goes to SkillFight, which decides whether it is a clash or is ignored.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D collision)
    {
        SkillFight(collision.gameObject);
    }

    public float damageFactor = 1f;
    public float qiFactor = 1f;

    /// <summary>
    /// Only changes damage and qi if called before Init, since Init reads both factors once.
    /// </summary>
    public void SetDamageQiFactor(float damageFactor, float qiFactor)
    {
        this.damageFactor = damageFactor;
        this.qiFactor = qiFactor;
    }

    /// <summary>
    /// Runs once the projectile passes its last stop: rolls critical, applies the target's defense
    /// for the path, rolls dodge, applies late effects only on a hit, shows the result, plays a
    /// sound and destroys itself. Example: damage 132 with criticalDamage 1.5 plus boost 0.2
    /// becomes 224, and a defRate of 0.25 leaves 168.
    /// </summary>
    private void DealDamage()
    {
       
        bool isDodge = false;
       

        

        

        // isSureCritical and isBreak are read from the target, so the mark that late effect 1 sets
        // on the enemy makes later hits on it critical. The roll compares 0–99 with the summed
        // rates times 100, so 0.15 + 0.10 gives 25 chances in 100.
        if(side == 0)
        {
            isCritical = (enemyFightMan.isSureCritical || enemyFightMan.isBreak || Random.Range(0, 100) < (int)((this.currentWugong.criticalRate + playerFightMan.criticalRate) * 100));
        }
        else
        {
            isCritical = (playerFightMan.isSureCritical || playerFightMan.isBreak || Random.Range(0, 100) < (int)((this.currentWugong.criticalRate + enemyFightMan.criticalRate) * 100));
        }

        if(isCritical)
        {
            damage = (int)(damage * (currentWugong.criticalDamage + (side == 0 ? playerFightMan.criticalDmgBoost : enemyFightMan.criticalDmgBoost)));
        }
        if(side == 0)
        {
            // Paths 0–2 index defRates and dodgeRates; path 3 skips both, so it ignores defense
            // and cannot be dodged by rate.
            if(path < 3)
            {
                damage = (int)(damage * (1f - enemyFightMan.defRates[path]));
            }
           
        }
        else
        {
            if (path < 3)
            {
                damage = (int)(damage * (1f - playerFightMan.defRates[path]));
            }
           
        }

        if (side == 0)
        {
           
            isDodge = path < 3 ? Random.Range(0, 100) < enemyFightMan.dodgeRates[path] * 100 : false;

            // A blind attacker gets a second 50-in-100 miss roll when the rate roll hit.
            if(playerFightMan.isBlind)
            {
                if(!isDodge)
                {
                    isDodge = Random.Range(0, 100) < 50;
                }
            }

            // Sure hit or break on the target, or late effect 43, cancels any dodge, including the
            // blind roll.
            if(enemyFightMan.isSureHit || enemyFightMan.isBreak || (lateEffect != null && lateEffect.id == 43))
            {
                isDodge = false;
            }

            // Late effects apply only on hits and use damage after critical and defense.
            if (lateEffect != null && !isDodge)
            {
                

                switch (lateEffect.id)
                {
                    case 1:
                        // Marks the enemy so later hits on it pass the critical check above.
                        enemyFightMan.isSureCritical = true;
                        break;
                    case 2:
                        int cdIndex = Random.Range(0, enemyFightMan.currentCDs.Count);
                        // Adds one full cooldown to a random enemy skill slot; enemy cooldowns are
                        // changed directly in the list, while player cooldowns go through
                        // battleController.AddCoolDown.
                        enemyFightMan.currentCDs[cdIndex] += enemyFightMan.wugongCDs[cdIndex];
                        break;
                    case 3:
                        // values is indexed by level - 1, so level 1 reads the first entry; a 10
                        // percent entry on 168 damage heals 16, capped at maxHp.
                        int healPercent = lateEffect.values[lateEffect.level - 1];
                        float healRate = healPercent / 100f;
                        int addedHp = (int)(damage * healRate);
                        battleController.playerManager.HealAnimation(addedHp);
                        playerFightMan.hp = playerFightMan.hp + addedHp > playerFightMan.maxHp ? playerFightMan.maxHp : playerFightMan.hp + addedHp;
                        break;
                    case 4:
                        // Like healing, but restores mp in proportion to damage, capped at maxMp.
                        int mpGainPercent = lateEffect.values[lateEffect.level - 1];
                        float mpGainRate = mpGainPercent / 100f;
                        int addedMp = (int)(damage * mpGainRate);
                        battleController.playerManager.HealAnimation(addedMp, true);
                        playerFightMan.mp = playerFightMan.mp + addedMp > playerFightMan.maxMp ? playerFightMan.maxMp : playerFightMan.mp + addedMp;
                        
                        break;
                    case 16:
                        battleController.FireSkillWithLateEffect16(currentWugong, side);
                        break;
                    case 17:
                        // Raises every enemy cooldown to its full wugongCDs value, whatever was
                        // left.
                        for (int i = 0; i < enemyFightMan.currentCDs.Count; i++)
                        {
                            float missingCd = enemyFightMan.wugongCDs[i] - enemyFightMan.currentCDs[i];
                            enemyFightMan.currentCDs[i] += missingCd;
                        }
                        break;
                    case 30:
                        for (int i = 0; i < playerFightMan.currentCDs.Count; i++)
                        {
                            // Passes minus half of each full cooldown to
                            // battleController.AddCoolDown.
                            float cdReduction = 0 - playerFightMan.wugongCDs[i] / 2f;
                            battleController.AddCoolDown(i, cdReduction);
                        }
                        break;
                    default:
                        break;
                }
            }

            
            if(isDodge)
            {
                // A dodge deals nothing and shows a fixed label instead of a number.
                battleController.enemyManager.DamageAnimation("闪避", true, false, true, path);
            }
            else
            {
                enemyFightMan.dealDamage(damage, path);
                if (lateEffect != null)
                {
                    // Buffs are added only when the effect names one; the first argument differs
                    // by side.
                    if (lateEffect.buffName.Length > 0)
                    {
                        battleController.AddBuff(false, currentWugong, lateEffect);
                    }
                }

                battleController.enemyManager.DamageAnimation(damage.ToString(), true, isCritical, false, path);
            }
           
        }
        else
        {
            isDodge = path < 3 ? Random.Range(0, 100) < playerFightMan.dodgeRates[path] * 100 : false;
            if (enemyFightMan.isBlind)
            {
                if (!isDodge)
                {
                    isDodge = Random.Range(0, 100) < 50;
                }
            }
            if (playerFightMan.isSureHit || playerFightMan.isBreak || (lateEffect != null && lateEffect.id == 43))
            {
                isDodge = false;
            }

            if (lateEffect != null && !isDodge)
            {
                switch (lateEffect.id)
                {
                    // Effect 1 has no action on the enemy side.
                    case 1:
                        break;
                    case 2:
                        // Guarded so a fighter with no skills skips the random pick.
                        if (playerFightMan.currentCDs.Count > 0)
                        {
                            int cdIndex = Random.Range(0, playerFightMan.currentCDs.Count);
                            battleController.AddCoolDown(cdIndex, playerFightMan.wugongCDs[cdIndex]);
                        }
                        break;
                    case 3:
                        int healPercent = lateEffect.values[lateEffect.level - 1];
                        float healRate = healPercent / 100f;
                        int addedHp = (int)(damage * healRate);
                        battleController.enemyManager.HealAnimation(addedHp);
                        enemyFightMan.hp = enemyFightMan.hp + addedHp > enemyFightMan.maxHp ? enemyFightMan.maxHp : enemyFightMan.hp + addedHp;
                      
                        break;
                    case 4:
                        int mpGainPercent = lateEffect.values[lateEffect.level - 1];
                        float mpGainRate = mpGainPercent / 100f;
                        int addedMp = (int)(damage * mpGainRate);
                        battleController.enemyManager.HealAnimation(addedMp, true);
                        enemyFightMan.mp = enemyFightMan.mp + addedMp > enemyFightMan.maxMp ? enemyFightMan.maxMp : enemyFightMan.mp + addedMp;

                        break;
                    case 16:
                        battleController.FireSkillWithLateEffect16(currentWugong, side);
                        break;
                    case 17:
                        // Passes the missing part of each player cooldown to
                        // battleController.AddCoolDown.
                        for (int i = 0; i < playerFightMan.currentCDs.Count; i++)
                        {
                            float missingCd = playerFightMan.wugongCDs[i] - playerFightMan.currentCDs[i];
                            battleController.AddCoolDown(i, missingCd);
                        }
                        break;
                    case 26:
                        // Enemy side only: passes half of each full player cooldown to
                        // battleController.AddCoolDown.
                        for (int i = 0; i < playerFightMan.currentCDs.Count; i++)
                        {
                            float halfCd = playerFightMan.wugongCDs[i]/2f;
                            battleController.AddCoolDown(i, halfCd);
                        }
                        break;
                    case 30:
                        for (int i = 0; i < enemyFightMan.currentCDs.Count; i++)
                        {
                            // Cuts each enemy cooldown by half its full length, clamped at zero.
                            float reducedCd = enemyFightMan.currentCDs[i] - enemyFightMan.wugongCDs[i] / 2f;
                            enemyFightMan.currentCDs[i] = reducedCd < 0 ? 0 : reducedCd;
                        }
                        break;
                    default:
                        break;
                }
            }

            if (isDodge)
            {
                battleController.playerManager.DamageAnimation("闪避", false, false, true, path);
            }
            else
            {
                playerFightMan.dealDamage(damage, path);

                if(lateEffect != null)
                {
                    if (lateEffect.buffName.Length > 0)
                    {
                        battleController.AddBuff(true, currentWugong, lateEffect);
                    }
                }
             
                battleController.playerManager.DamageAnimation(damage.ToString(), false, isCritical, false, path);
            }
           
        }

        // The sound depends only on whether the hit was dodged.
        if(isDodge)
        {
            battleController.audioSource.PlayOneShot(missSound);
        }
        else
        {
            battleController.audioSource.PlayOneShot(damageSound);
        }
       
        

        // A projectile deals damage at most once and is then removed.
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Example: mp 20 with mpFactor 1.5 costs 30, doubled to 60 under isDoubleMpCost; a fighter
    /// with 40 mp drops to 0, not below. Setting startMove lets Update begin moving.
    /// </summary>
    public void StartMove(float mpFactor)
    {
        if(side == 0)
        {
            float moveMp = mp * mpFactor;
            moveMp = playerFightMan.isDoubleMpCost ? moveMp * 2 : moveMp;
            playerFightMan.mp = playerFightMan.mp - moveMp > 0 ? playerFightMan.mp - moveMp : 0;
        }
        else
        {
            float moveMp = mp * mpFactor;

            moveMp = enemyFightMan.isDoubleMpCost ? moveMp * 2 : moveMp;
            enemyFightMan.mp = enemyFightMan.mp - moveMp > 0 ? enemyFightMan.mp - moveMp : 0;
        }

        battleController.audioSource.PlayOneShot(fireSkillSound);

        startMove = true;

    }

    /// <summary>
    /// Spin in degrees per second applied to imageTransform while moving, set in Init from
    /// rotateSpeed.
    /// </summary>
    private Vector3 m_EulerAngleVelocity;
    /// <summary>
    /// When true, the image is turned toward the end of its path instead of spinning.
    /// </summary>
    bool isLookAtMove = false;

    AudioClip fireSkillSound;
    AudioClip damageSound;
    AudioClip combatSound;
    AudioClip missSound;
    public void Init(Wugong wugong, int path, int side, int speed, int rotateSpeed, PathStopsHolder holder, BattleController battleControl
        , WugongEffect lateEffect)
    {
        this.battleController = battleControl;
        this.currentWugong = wugong;
        this.lateEffect = lateEffect;

        playerFightMan = battleController.GetFightMan(0);
        enemyFightMan = battleController.GetFightMan(1);


        // Only the player side applies mpReduce to the cost.
        mp = wugong.GetAfterMpReduceMp(side == 0 ? playerFightMan.mpReduce : 0);

        fireSkillSound =  LoaderSound.LoadFireSkillSoundById(wugong.type);
        combatSound = LoaderSound.LoadCombatSoundById(wugong.type);
        damageSound = LoaderSound.LoadDamageSoundById(wugong.type);
        missSound = LoaderSound.LoadMissSound();

        // Random spread from 0.80 to 1.20, since the int upper bound 121 is exclusive.
        float spread = Random.Range(80, 121) * 0.01f;

        // Example: base 100 × spread 1.1 × damageFactor 1 × (1 + dmgBoost 0.2) = 132, truncated to
        // int.
        damage = (int)(WugongUtils.GetWugongCurrentDamage(wugong, side == 0 ? playerFightMan : enemyFightMan) * spread * damageFactor * (1f + (side == 0 ? playerFightMan.dmgBoost : enemyFightMan.dmgBoost)));


        this.path = path;
        this.side = side;
        // Update uses speed as a distance per frame, here 80 percent of the given value.
        this.speed = speed * 0.8f;
        this.rotationSpeed = rotateSpeed;
        this.pathStopsHolder = holder;

        if(this.pathStopsHolder != null)
        {
            this.targets = holder.pathStops;
        }
        int rotateSpeedValue = rotateSpeed * -180;
        // The enemy side starts at the last stop and travels back to the first.
        this.isReverse = side == 1;
        if (isReverse)
        {
            if(path == 0)
            {
                if(imageTransform != null)
                {
                    imageTransform.eulerAngles = new Vector3(imageTransform.eulerAngles.x, imageTransform.eulerAngles.y - 180f, imageTransform.eulerAngles.z);
                }
               
                rotateSpeedValue = rotateSpeed * -180;
             }
            else if (path == 2)
            {
               
                rotateSpeedValue = rotateSpeed * -180;
            }
            else if (path == 1)
            {
                if (imageTransform != null)
                {
                    // Path 1 gets a fixed tilt and no spin; reverse +148 and forward -32 differ by
                    // 180 degrees, so the two sides face opposite ways.
                    imageTransform.eulerAngles = new Vector3(imageTransform.eulerAngles.x, imageTransform.eulerAngles.y, imageTransform.eulerAngles.z + 148f);
                }
                rotateSpeedValue = 0;
            }

            this.transform.position = targets[targets.Length - 1].transform.position;
            current = targets.Length - 1;
           
        }
        else
        {
            if (path == 0)
            {
                if (imageTransform != null)
                {
                    imageTransform.eulerAngles = new Vector3(imageTransform.eulerAngles.x, imageTransform.eulerAngles.y + 180f, imageTransform.eulerAngles.z);
                }
                rotateSpeedValue = rotateSpeed * 180;
            }
            else if (path == 2)
            {
                if (imageTransform != null)
                {
                    imageTransform.eulerAngles = new Vector3(imageTransform.eulerAngles.x, imageTransform.eulerAngles.y + 180f, imageTransform.eulerAngles.z);
                }
                rotateSpeedValue = rotateSpeed * -180;
            }
            else if (path == 1)
            {
                if (imageTransform != null)
                {
                    imageTransform.eulerAngles = new Vector3(imageTransform.eulerAngles.x, imageTransform.eulerAngles.y , imageTransform.eulerAngles.z - 32f);
                }
                rotateSpeedValue = 0;
            }
            this.transform.position = targets[0].transform.position;
            current = 0;
        }
        // Spin is about z only; e.g. rotateSpeed 2 on forward path 0 gives 360 degrees per second.
        m_EulerAngleVelocity = new Vector3(0, 0, rotateSpeedValue);


        // With no spin on paths 0 and 2, the image points along its travel instead.
        if(rotateSpeed == 0)
        {
            if(path == 0 || path == 2)
            {
                isLookAtMove = true;
            }
        }

        // Example: base qi 50 × qiFactor 1 × (1 + zhenqiBoost 0.2) = 60; qi starts full.
        maxQi = (int)(WugongUtils.GetWugongCurrentQi(wugong, side == 0 ? playerFightMan: enemyFightMan) * qiFactor * (1f + (side == 0 ? playerFightMan.zhenqiBoost : enemyFightMan.zhenqiBoost)));
        qi = maxQi;
    }


    public void InitFlyingObject()
    {

    }

    /// <summary>
    /// Only a side 0 projectile resolves clashes, and only against an unfought opposite-side
    /// projectile on its own path; any other pairing calls Physics2D.IgnoreCollision so the two
    /// pass through each other from then on.
    /// </summary>
    void SkillFight(GameObject opponent)
    {
        FlyingWugong opponentWugong = opponent.GetComponent<FlyingWugong>();

        if(opponent == null || opponentWugong == null)
        {
            return;
        }


        if (side == 0 && !alreadyFightObjectIdList.Contains(opponent.GetInstanceID()) && side != opponentWugong.side && path == opponentWugong.path)
        {
            battleController.audioSource.PlayOneShot(combatSound);
            alreadyFightObjectIdList.Add(opponent.GetInstanceID());
            // Extra fights are checked first, on pre-clash qi, because UpdateBothWugongStatus may
            // change qi or destroy either object.
            CheckExtraFight(opponentWugong);
            UpdateBothWugongStatus(opponent);
            
        }
        else
        {
            Physics2D.IgnoreCollision(gameObject.GetComponent<Collider2D>(), opponent.GetComponent<Collider2D>());
        }
    }

    /// <summary>
    /// Called from the side 0 projectile, so this is the player's and opponent the enemy's. This
    /// projectile's late effect is handled first, then the opponent's, and some cases return early
    /// to skip the qi comparison. That comparison keeps the stronger projectile, its qi reduced by
    /// the weaker one's.
    /// </summary>
    void UpdateBothWugongStatus(GameObject opponent)
    {
        FlyingWugong opponentWugong = opponent.GetComponent<FlyingWugong>();
        if(lateEffect != null)
        {
            switch (lateEffect.id)
            {
                case 14:
                    // Backlash: if this projectile's qi does not exceed the opponent's, the player
                    // loses hp equal to this projectile's damage.
                    if(qi <= opponentWugong.qi)
                    {
                        playerFightMan.hp -= damage;
                        battleController.audioSource.PlayOneShot(damageSound);
                        battleController.playerManager.DamageAnimation(damage + string.Empty, false, false, false, 1);
                    }
                   
                    break;
                case 15:

                    // Zeroes both qi when this one is not stronger; the enemy takes the opponent's
                    // damage in either case.
                    if (qi <= opponentWugong.qi)
                    {
                        qi = 0;
                        opponentWugong.qi = 0;
                    }
                    enemyFightMan.hp -= opponentWugong.damage;
                    battleController.audioSource.PlayOneShot(damageSound);
                    battleController.enemyManager.DamageAnimation(opponentWugong.damage + string.Empty, true, false, false, 1);
                    break;
                case 19:
                    // When this one is at least as strong, the enemy's matching skill cooldown
                    // grows by its full length, capped at twice that length.
                    if(qi >= opponentWugong.qi)
                    {
                        for (int i = 0; i < enemyFightMan.wugongList.Count; i++)
                        {
                            if(enemyFightMan.wugongList[i].id == opponentWugong.currentWugong.id)
                            {
                                enemyFightMan.currentCDs[i] += enemyFightMan.wugongCDs[i];
                                if(enemyFightMan.currentCDs[i] >= 2 * enemyFightMan.wugongCDs[i])
                                {
                                    enemyFightMan.currentCDs[i] = 2 * enemyFightMan.wugongCDs[i];
                                }

                                break;
                            }
                        }

                    }
                    break;
                case 32:
                    // Strictly higher damage destroys the opponent outright and leaves this
                    // projectile's qi untouched.
                    if (damage > opponentWugong.damage)
                    {
                        battleController.CreateCombatFx(gameObject.transform.localPosition, 0);

                        Destroy(opponentWugong.gameObject);
                        return;
                    }
                    break;
                case 36:
                    // Returns before the qi comparison, so neither projectile is destroyed here.
                    if(qi <= opponentWugong.qi)
                    {
                        battleController.SkillEffect36();
                        return;
                    }
                    break;
                    
            }
        }
        // Mirrors the cases above for the enemy projectile's effect, with the hurt and helped
        // sides swapped.
        if (opponentWugong.lateEffect != null)
        {
            switch (opponentWugong.lateEffect.id)
            {
                
                case 14:
                    if (qi >= opponentWugong.qi)
                    {
                        enemyFightMan.hp -= damage;
                        battleController.audioSource.PlayOneShot(damageSound);
                        battleController.enemyManager.DamageAnimation(damage + string.Empty, true, false, false, 1);
                    }

                    break;
                    
                case 15:
                    if(qi >= opponentWugong.qi)
                    {
                        qi = 0;
                        opponentWugong.qi = 0;
                    }
                    playerFightMan.hp -= currentWugong.damage ;
                    battleController.audioSource.PlayOneShot(damageSound);
                    battleController.playerManager.DamageAnimation(currentWugong.damage + string.Empty, false, false, false, 1);
                    break;

                case 19:
                    if(qi <= opponentWugong.qi)
                    {
                        for (int i = 0; i < playerFightMan.wugongList.Count; i++)
                        {
                            if (playerFightMan.wugongList[i].id == currentWugong.id)
                            {
                                playerFightMan.currentCDs[i] += playerFightMan.wugongCDs[i];
                                if(playerFightMan.currentCDs[i] >= 2 * playerFightMan.wugongCDs[i])
                                {
                                    playerFightMan.currentCDs[i] = 2 * playerFightMan.wugongCDs[i];
                                }

                                break;
                            }
                        }
                    }
               
                    break;
                case 32:
                    if (opponentWugong.damage > damage)
                    {
                        battleController.CreateCombatFx(gameObject.transform.localPosition, 1);

                        Destroy(gameObject);
                        return;
                    }
                    break;
                case 36:
                    if (qi >= opponentWugong.qi)
                    {
                        battleController.SkillEffect36();
                        return;
                    }
                    break;
            }
        }


        // Example: qi 60 against 25 leaves this one with 35 and a bar at 35/60, about 0.58, and
        // the opponent is destroyed.
        if(qi > opponentWugong.qi)
        {
            battleController.CreateCombatFx(gameObject.transform.localPosition, 0);
            qi = qi - opponentWugong.qi;
            wugongQiImage.gameObject.SetActive(true);
            qiBar.fillAmount = qi / (float)maxQi;

            if (opponentWugong.lateEffect != null)
            {
                if (opponentWugong.lateEffect.id == 27)
                {
                   

                    // Effect 27 keeps a losing projectile alive with 1 qi instead of destroying
                    // it.
                    opponentWugong.qi = 1; 

                    opponentWugong.wugongQiImage.gameObject.SetActive(true);
                    opponentWugong.qiBar.fillAmount = opponentWugong.qi / (float)opponentWugong.maxQi;
                    return;
                }
            }
            Destroy(opponent.gameObject);
           
            
        }else if(qi < opponentWugong.qi)
        {
            battleController.CreateCombatFx(gameObject.transform.localPosition, 1);
            opponentWugong.qi = opponentWugong.qi - qi;
            opponentWugong.wugongQiImage.gameObject.SetActive(true);
            opponentWugong.qiBar.fillAmount = opponentWugong.qi / (float)opponentWugong.maxQi;

            if (lateEffect != null)
            {
                if (lateEffect.id == 27)
                {
                    qi = 1;
                    wugongQiImage.gameObject.SetActive(true);
                    qiBar.fillAmount = qi / (float)maxQi;
                    return;
                }
            }
            Destroy(gameObject);
           
        }
        else
        {
            // Equal qi destroys both unless a side carries effect 27.
            battleController.CreateCombatFx(gameObject.transform.localPosition, 0);
            if (lateEffect != null)
            {

                if (lateEffect.id == 27)
                {
                    qi = 1;
                    wugongQiImage.gameObject.SetActive(true);
                    qiBar.fillAmount = qi / (float)maxQi;
                }
                else
                {
                    Destroy(gameObject);
                }

            }
            else
            {
                Destroy(gameObject);
            }

            if (opponentWugong.lateEffect != null)
            {
                if (opponentWugong.lateEffect.id == 27)
                {
                    opponentWugong.qi = 1;
                    opponentWugong.wugongQiImage.gameObject.SetActive(true);
                    opponentWugong.qiBar.fillAmount = opponentWugong.qi / (float)opponentWugong.maxQi;
                }
                else
                {
                    Destroy(opponent.gameObject);
                }
            }
            else
            {
                Destroy(opponent.gameObject);
            }
        }
        
    }

   
    /// <summary>
    /// For effects listed in extraSkillFightEffectId, passes the controller the qi each side would
    /// keep after the clash, plus side 0 or 1 and the other object's instance id. Example: own 60
    /// against 25 leaves 35; own 20 against 30 passes the full 20.
    /// </summary>
    void CheckExtraFight(FlyingWugong enemeyFlying)
    {
        if(this.lateEffect != null)
        {
            int id = this.lateEffect.id;
            int ownLeftoverQi = enemeyFlying.qi > this.qi ? this.qi : this.qi - enemeyFlying.qi;
            if (WugongUtils.extraSkillFightEffectId.Contains(id))
            {
                battleController.ExtraSkillFight(this.currentWugong.id, enemeyFlying.currentWugong.id, id, 0, path, 
                    ownLeftoverQi, enemeyFlying.gameObject.GetInstanceID());
            }
        }

        if(enemeyFlying.lateEffect != null)
        {
            int id = enemeyFlying.lateEffect.id;
            // Mirror: the enemy keeps the difference when stronger, otherwise its full qi.
            int opponentLeftoverQi = enemeyFlying.qi > this.qi ? enemeyFlying.qi - this.qi : enemeyFlying.qi ;
            if (WugongUtils.extraSkillFightEffectId.Contains(id))
            {
                battleController.ExtraSkillFight(enemeyFlying.currentWugong.id, this.currentWugong.id, id, 1, path,
                    opponentLeftoverQi, gameObject.GetInstanceID());
            }
        }
    }

    /// <summary>
    /// Takes a further hit of clashQi: with qi 35, clashQi 40 destroys it, while clashQi 10 leaves
    /// 25 and refreshes the bar.
    /// </summary>
    public void ExtraSkillFight(int clashQi, int side)
    {
        battleController.audioSource.PlayOneShot(combatSound);
        battleController.CreateCombatFx(gameObject.transform.localPosition, side);
        if(clashQi >= qi)
        {
            Destroy(gameObject);
        }
        else
        {
            qi = qi - clashQi;
            qiBar.fillAmount = qi / (float)maxQi;
            wugongQiImage.gameObject.SetActive(true);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Nothing moves until StartMove.
        if(!startMove)
        {
            return;
        }
        // Path 3 jumps the middle segment: forward, reaching stop 1 teleports to stop 2; reversed,
        // reaching stop 2 teleports to stop 1.
        if(path == 3)
        {
            if (current < targets.Length && current >= 0 && transform.position != targets[current].position)
            {
                // No deltaTime here, so speed is a distance per frame.
                transform.position = Vector3.MoveTowards(transform.position,
                   targets[current].position, speed);
                if (imageTransform != null)
                {
                    imageTransform.Rotate(m_EulerAngleVelocity * Time.deltaTime);
                }
            }
            else if (isReverse)
            {
                if(current == 2)
                {
                    transform.position = targets[1].position;
                }
                current--;

                if (current < 0)
                {
                  

                    DealDamage();

                }
            }
            else
            {
                if (current == 1)
                {
                    transform.position = targets[2].position;
                }
                current++;

                if (current >= targets.Length)
                {
                   
                    DealDamage();
                }
            }
        }else
        {
            if (current < targets.Length && current >= 0 && transform.position != targets[current].position)
            {
                transform.position = Vector3.MoveTowards(transform.position,
                   targets[current].position, speed);

                if(isLookAtMove)
                {

                    if(isReverse)
                    {
                        // Reverse travel faces the first stop, forward travel the last.
                        Vector3 towards = (targets[0].position - transform.position).normalized;

                        if (imageTransform != null)
                        {
                            imageTransform.right = towards;
                        }
                    }
                    else
                    {
                        Vector3 towards = (targets[targets.Length -1].position - transform.position).normalized;

                        if (imageTransform != null)
                        {
                            imageTransform.right = towards;
                        }
                    }
                }
                else
                {
                    if (imageTransform != null)
                    {
                        imageTransform.Rotate(m_EulerAngleVelocity * Time.deltaTime);
                    }
                }

                
            }
            else if (isReverse)
            {
                // Once the current stop is reached, aim at the next; running off either end deals
                // damage.
                current --;

                if (current < 0)
                {
                    DealDamage();

                }
            }
            else
            {
                current ++;

                if (current >= targets.Length)
                {
                    DealDamage();
                }
            }
        }
        
    }
}
