/*
 * Drives one skill button in battle. Init or InitSupport sets cooldown, mana cost and labels from
 * the skill and the fighter. StartCoolDown and AddCoolDown set the remaining cooldown, and Update
 * counts it down and shows enableImage while mana is short.
 */
using UnityEngine;
using UnityEngine.UI;
using TigerForge;

public class WugongFireButton : MonoBehaviour
{
    public Image cdImage;
    public Image wugongBackground;
    public Image friendImage;
    public Image typeImage;
    public Image enableImage;
    /// <summary>
    /// The span the fill image is scaled against; AddCoolDown can stretch it past originalCd, and
    /// it is restored when the cooldown ends.
    /// </summary>
    public float cd = 5;
    public Text nameText1;
    public Text nameText2;
    public Text lvText;
    public Button button;
    public FightMan playerFightMan;

    public bool isCoolDown = false;
    public float currentCdLeftFloat = 5;
    public int mpCost;
    public float originalCd;

    public Wugong currentWugong;

    void Start()
    {
    }

    public void Init(Wugong wugong, FightMan fightMan)
    {
        this.currentWugong = wugong;
        this.playerFightMan = fightMan;
        cd = WugongUtils.GetCurrentCD(currentWugong, playerFightMan.shenfa, playerFightMan.cdReduce);
        originalCd = cd;
        mpCost = currentWugong.GetAfterMpReduceMp(fightMan.mpReduce);
       
        Color tierColor = new Color();
        ColorUtility.TryParseHtmlString(ColorPicker.getBattleButtonColorFromTier(currentWugong.tier), out tierColor);
        wugongBackground.color = tierColor;
        LoaderImage.LoadWugongTypeImage(typeImage, currentWugong.type);
        typeImage.color = tierColor;
        nameText1.text = currentWugong.GetAfterMpReduceMp(fightMan.mpReduce).ToString();
        nameText2.text = currentWugong.name;
        lvText.text = "LV " + currentWugong.level;
    }

    /// <summary>
    /// Like Init but for a supporting NPC's skill: mpCost is 0, so mana never disables the button,
    /// and the NPC's head image is shown. The label still shows the reduced mana cost.
    /// </summary>
    public void InitSupport(Wugong wugong, FightMan fightMan, NPC npc)
    {
        this.currentWugong = wugong;
        this.playerFightMan = fightMan;
        cd = WugongUtils.GetCurrentCD(currentWugong, playerFightMan.shenfa, playerFightMan.cdReduce);
        originalCd = cd;
        mpCost = 0;

        Color tierColor = new Color();
        ColorUtility.TryParseHtmlString(ColorPicker.getBattleButtonColorFromTier(currentWugong.tier), out tierColor);
        wugongBackground.color = tierColor;
        LoaderImage.LoadHeadImage(friendImage, npc.imageId);

        LoaderImage.LoadWugongTypeImage(typeImage, currentWugong.type);
        typeImage.color = tierColor;
        nameText1.text = currentWugong.GetAfterMpReduceMp(fightMan.mpReduce).ToString();
        nameText2.text = currentWugong.name;
        lvText.text = "LV " + currentWugong.level;
    }

    public void StartCoolDown(float coolDownCd)
    {
        // Example: 2.5 seconds left of a 5 second cd starts the fill at 0.5.
        cdImage.fillAmount = coolDownCd / cd;
        currentCdLeftFloat = coolDownCd;
        isCoolDown = true;
    }

    /// <summary>
    /// Negative amounts shorten the cooldown, and reaching zero or below ends it at once. Going
    /// past cd stretches cd so the fill stays at most 1: cd 5 with 4 left plus 3 gives cd 7 and
    /// fill 1.
    /// </summary>
    public void AddCoolDown(float addedCd)
    {
        currentCdLeftFloat += addedCd;
        if (currentCdLeftFloat <= 0)
        {
            cdImage.fillAmount = 0;
            cd = originalCd;
            isCoolDown = false;
        }
        else
        {
            if (currentCdLeftFloat > cd)
            {
                cd = currentCdLeftFloat;
            }

            cdImage.fillAmount = currentCdLeftFloat / cd;
            isCoolDown = true;
        }
    }

    private void Update()
    {
        // The countdown stops while the fighter is paused.
        if(isCoolDown && !playerFightMan.isPaused)
        {
           
            // Fill drops by 1/cd per second, so it empties in cd seconds.
            cdImage.fillAmount -= 1 / cd * Time.deltaTime;
            currentCdLeftFloat -= Time.deltaTime;

            if (currentCdLeftFloat <= 0)
            {
                isCoolDown = false;
                currentCdLeftFloat = 0;
                cd = originalCd;
            }
        }


        // enableImage is shown while mp is below mpCost and is toggled only when that changes.
        if(playerFightMan.mp < mpCost)
        {
            if(!enableImage.gameObject.activeSelf)
            {
                enableImage.gameObject.SetActive(true);
            }
        }
        else
        {
            if (enableImage.gameObject.activeSelf)
            {
                enableImage.gameObject.SetActive(false);
            }
        }
    }
}
