/*
 * Handles one row for choosing how many copies of an experience book to spend on a martial skill,
 * tied to a ControlsWugongLevelUp. Init resets the count to zero, looks the book up by id and
 * finds the player's stack in storage to show how many they own. A bookId of 0 means no book is
 * chosen, and both buttons then do nothing. AddOne and MinusOne change the count and refresh the
 * level-up preview. They use the breakthrough preview whenever the control's breakthrough button
 * is interactable.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControlExpBookItem : MonoBehaviour
{
    public Text bookName;
    public Text hasNumber;
    public Text bookNumber;
    public Button buttonPlus;
    public Button buttonMinus;

    public Item bookItem;
    public bool isAll;

    public int tier;
    public int singleExp;

    private int bookId;

    public int number = 0;

    // Start is called before the first frame update
    void Start()
    {
 
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Init(Wugong wugong, int bookId)
    {
        number = 0;
        bookNumber.text = "0";
        this.bookId = bookId;
        // The stack is found again below, so an unowned book keeps no earlier book's stack.
        bookItem = null;
        if (bookId == 0)
        {
            bookName.text = "请选择武学心得";
            hasNumber.text = "拥有:" + 0;
        }else
        {
            // generate item book from database query
            PlayerData playerData = UniversalClass.playerData;
            Item databaseBook = DatabaseItem.LoadItemFromId(bookId);
            bookName.text = databaseBook.name;
            // Contains decides whether the book is owned; Find then takes the stored stack with
            // the same id, whose number is the owned count.
            if (playerData.storageItemList.Contains(databaseBook))
            {
                bookItem = playerData.storageItemList.Find(x => x.id == databaseBook.id);
                hasNumber.text = "拥有:" + bookItem.number;
            }
            else
            {
                hasNumber.text = "拥有:" + 0;
            }
        }
    }

    public void AddOne()
    {
        if (bookId == 0) return;
        if (levelUpControls.breakThroughButton.interactable)
        {
            // In breakthrough mode the count is limited by both the owned stack and 100.
            if (bookItem != null && number < bookItem.number && number < 100)
            {
                number++;
                bookNumber.text = string.Empty + number;
                levelUpControls.PreviewBreakTrough();
            }
        }
        else
        {
            // Otherwise the count stops growing once the previewed level reaches 100 or the
            // control sets meetLimit.
            if(levelUpControls.previewLevel >= 100 || levelUpControls.meetLimit) 
            {
                return;
            }
            if (bookItem != null && number < bookItem.number)
            {
                // 还可以升级
                number++;
                bookNumber.text = string.Empty + number;
                levelUpControls.PreviewChange();
            }
        }
    }

    public void MinusOne()
    {
        if (bookId == 0) return;
        // The count never goes below 0, and a row with no owned stack cannot change.
        if (bookItem != null && number > 0)
        {
            number--;
            bookNumber.text = string.Empty + number;
            if (levelUpControls.breakThroughButton.interactable)
            {
                levelUpControls.PreviewBreakTrough();
            }else
            {
                levelUpControls.PreviewChange();
            }
        }
    }

    /// <summary>
    /// Must be assigned before AddOne or MinusOne run on a chosen book, because both read its
    /// button and preview state.
    /// </summary>
    public ControlsWugongLevelUp levelUpControls;
}
