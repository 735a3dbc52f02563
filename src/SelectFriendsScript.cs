/*
 * Drives a friend-picker window: it fills two grids from the Facebook friends list, one with every
 * friend and one with only invited friends, filters both by the text typed in the search field,
 * and sends a lives request for the checked rows. Init must run first, since it stores the parent
 * used to close the window, wires the search listener and builds the rows through AddFriends. The
 * tab handlers switch which scroll view is visible and record _currentTab, which decides the grid
 * that ButtonSendAllOnClick reads. Each row is a FriendElementPrefab instance whose Name text and
 * CheckBox_Mode toggle are looked up by child name.
 */
using Facebook.Unity;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;


public class SelectFriendsScript : MonoBehaviour
{
    public GameObject FriendElementPrefab;
    public GameObject AllScrollView;
    public GameObject FriendsScrollView;
    public Scrollbar AllScrollBar;
    public Scrollbar FriendsScrollBar;
    public Transform AllGridLayout;
    public Transform FriendGridLayout;
    public Transform InputField;
    public string ArtefactID;

    /// <summary>
    /// Index 0 is the All tab and index 1 the Friends tab, matching the values the tab handlers
    /// pass to SetCurrentTab; Init reads index 1, so the list needs at least two buttons.
    /// </summary>
    public List<Button> TabsButtons;
    /// <summary>
    /// 0 selects AllGridLayout and 1 selects FriendGridLayout when sending; it starts at 0, so the
    /// All grid is the one read until a tab handler changes it.
    /// </summary>
    private int _currentTab;
    /// <summary>
    /// Set in Init and used to reach SelectFriendsUIController when closing, so the close paths
    /// depend on Init having run.
    /// </summary>
    private Transform _parent; 

    /// <summary>
    /// Set through SetWindowType; only AskForLives makes ButtonSendAllOnClick send a request.
    /// </summary>
    SelectFriendsUIController.WindowType _windowType;

    public void Init ()
    {
		FriendsScrollView.SetActive (true);

        _parent = gameObject.transform.parent;

        InputField.GetComponent<InputField>().onValueChanged.AddListener(InputWindowOnValueChanged);

        TabsButtons[1].transform.GetComponent<ShopTab>().SetSelectedState();                                         //  open Friend Tab by default
        // Moving SelectFriendsBack to the first sibling keeps it drawn behind every tab button.
        TabsButtons[1].transform.parent.Find("SelectFriendsBack").SetSiblingIndex(0);

        ArtefactID = string.Empty;
        
        AddFriends();
    }

    public void SetWindowType( SelectFriendsUIController.WindowType windowType )
    {
        _windowType = windowType;
    }

    public void ButtonCloseOnClick()
    {
        _parent.GetComponent<SelectFriendsUIController>().Hide();
    }

    /// <summary>
    /// Collects the Name text of every row in the current tab's grid that is both active and
    /// checked, so rows hidden by the search filter are left out even when checked. With
    /// AskForLives the list goes to AskForLivesFromFriendsRequest even if it is empty; for any
    /// other window type nothing is sent, and the window closes either way.
    /// </summary>
    public void ButtonSendAllOnClick()
    {
        List<string> listIDs = new List<string>();

        Transform gridLayout;
        if (_currentTab == 0) {
            gridLayout = AllGridLayout;
        } else {
            gridLayout = FriendGridLayout;
        }

        for (int i = 0; i < gridLayout.childCount; i++)
        {
            Transform obj = gridLayout.GetChild(i);

            if (obj.gameObject.activeSelf && obj.Find("CheckBox_Mode").GetComponent<Toggle>().isOn)
            {
                // AddFriends puts the friend's name field into this text, so names are what get
                // collected.
                listIDs.Add(obj.Find("Name").GetComponent<Text>().text);
            }            
        }

        //Request
        if (_windowType == SelectFriendsUIController.WindowType.AskForLives)
        {
            GameManager.Instance.Facebook.AskForLivesFromFriendsRequest(listIDs);
        }

		_parent.GetComponent<SelectFriendsUIController>().Hide();
	}

    /// <summary>
    /// Filters both grids by a case-insensitive substring match on each row's Name text,
    /// upper-casing both sides: typing "an" keeps "Anna" and "Dan" visible and hides "Bob". An
    /// empty value re-activates every row. Only activation changes, so hidden rows keep their
    /// toggle state.
    /// </summary>
    void InputWindowOnValueChanged(string value)
    {
        for (int i = 0; i < AllGridLayout.childCount; i++)
        {
            if (value == string.Empty)
            {
                AllGridLayout.GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                if (AllGridLayout.GetChild(i).FindChild("Name").GetComponent<Text>().text.ToUpper().Contains(value.ToUpper()))
                {
                    AllGridLayout.GetChild(i).gameObject.SetActive(true);
                }
                else
                {
                    AllGridLayout.GetChild(i).gameObject.SetActive(false);
                }
            }
        }

        for (int i = 0; i < FriendGridLayout.childCount; i++)
        {
            if (value == string.Empty)
            {
                FriendGridLayout.GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                if (FriendGridLayout.GetChild(i).FindChild("Name").GetComponent<Text>().text.ToUpper().Contains(value.ToUpper()))
                {
                    FriendGridLayout.GetChild(i).gameObject.SetActive(true);
                }
                else
                {
                    FriendGridLayout.GetChild(i).gameObject.SetActive(false);
                }
            }
        }

    }

    /// <summary>
    /// Collapses both scrollbar handles to zero size, whatever value arrives.
    /// </summary>
    void OnScrollValueChanged(float value)
    {
        AllScrollBar.size = 0f;
        FriendsScrollBar.size = 0f;
    }

    /// <summary>
    /// Rebuilds both grids from FriendsList: the All grid gets one row per friend, and a friend
    /// whose isInvited is true also gets a second, separate row in the Friend grid. Every row
    /// starts checked, so sending right away includes all visible rows.
    /// </summary>
    public void AddFriends()
    {
        GameObject prefab = null;

        int childs = AllGridLayout.childCount;
        GameObject dstr = null;
        // Destroy is deferred to end of frame, so children keep their indices during the loop;
        // each child is taken by index.
        for(int i = 0; i < childs; i++)
        {
            dstr = AllGridLayout.GetChild(i).gameObject;
            GameObject.DestroyObject(dstr);
        }

        childs = FriendGridLayout.childCount;
        for(int i =0; i < childs; i++)
        {
            dstr = FriendGridLayout.GetChild(i).gameObject;
            GameObject.DestroyObject(dstr);
        }

        for (int i = 0; i < GameManager.Instance.Facebook.FriendsList.Count; i++)
        {
            string id = GameManager.Instance.Facebook.FriendsList[i].name;

            prefab = Instantiate(FriendElementPrefab, Vector3.zero, Quaternion.identity);
            prefab.transform.FindChild("Name").GetComponent<Text>().text = id;
            prefab.transform.SetParent(AllGridLayout, false); // положили его в нужную группу
            prefab.transform.Find("CheckBox_Mode").GetComponent<Toggle>().isOn = true;

            // When no texture is found the Image keeps no sprite, so the row still gets an empty
            // 50 by 50 avatar box.
            Texture2D texture = AvatarManager.getAvatarByName(id);
            Sprite sprite = null;

            GameObject avatar = new GameObject();
            // SetParent keeps the world position here, but localPosition and localScale are set
            // afterwards, so the avatar ends up 82 units left of the row's origin at unit scale.
            avatar.transform.SetParent(prefab.transform);
            avatar.AddComponent<Image>();
            Image img = avatar.GetComponent<Image>();
            img.rectTransform.sizeDelta = new Vector2(50, 50);
            if (texture != null)
            {
                // The sprite uses the 50 by 50 pixel block at the texture's bottom-left corner,
                // with its pivot also at the bottom-left.
                sprite = Sprite.Create(texture, new Rect(0f, 0f, 50, 50), Vector2.zero);
                img.sprite = sprite;
            }
            avatar.transform.localPosition = new Vector3(-82, 0f, 0);
            avatar.transform.localScale = new Vector3(1f, 1f, 1f);

            // The invited branch repeats the row and avatar build for FriendGridLayout, looking
            // the texture up again by the same name.
            if (GameManager.Instance.Facebook.FriendsList[i].isInvited)
            {
                prefab = Instantiate(FriendElementPrefab, Vector3.zero, Quaternion.identity);
                prefab.transform.FindChild("Name").GetComponent<Text>().text = id;
                prefab.transform.SetParent(FriendGridLayout, false); // положили его в нужную группу
                prefab.transform.Find("CheckBox_Mode").GetComponent<Toggle>().isOn = true;

                texture = AvatarManager.getAvatarByName(id);

                avatar = new GameObject();
                avatar.transform.SetParent(prefab.transform);
                avatar.AddComponent<Image>();
                img = avatar.GetComponent<Image>();
                img.rectTransform.sizeDelta = new Vector2(50, 50);
                if (texture != null)
                {
                    sprite = Sprite.Create(texture, new Rect(0f, 0f, 50, 50), Vector2.zero);
                    img.sprite = sprite;
                }
                avatar.transform.localPosition = new Vector3(-82, 0f, 0);
                avatar.transform.localScale = new Vector3(1f, 1f, 1f);


            }
        }
        
        //перерисовка Grid-компонента
        AllGridLayout.GetComponent<GridLayoutGroup>().CalculateLayoutInputVertical();
    }
    
    #region TAb_BUTTONS_LOGIC
    /// <summary>
    /// Shows the Friends view on every click, but plays the tab sound and restyles the tabs only
    /// when the tab actually changes.
    /// </summary>
    public void FriendsShopTabButtonOnClick()
    {
        AllScrollView.SetActive(false);
        FriendsScrollView.SetActive(true);
        if (_currentTab!=1)
        {
            MusicManager.playSound("shop_change_tabs");
            SetCurrentTab(1);
        }    
    }

    public void AllShopTabButtonOnClick()
    {
        AllScrollView.SetActive(true);
        FriendsScrollView.SetActive(false);
        if (_currentTab != 0)
        {
            MusicManager.playSound("shop_change_tabs");
            SetCurrentTab(0);
        }
    }
   
    /// <summary>
    /// Every tab first gets the selected look, which moves each to the last sibling; then newTab
    /// gets the normal look and the first sibling slot, with SelectFriendsBack placed before it.
    /// The equality check makes a repeat call do nothing.
    /// </summary>
    void SetCurrentTab(int newTab)
    {
        if (_currentTab != newTab)
        {
            for (int i = 0; i < TabsButtons.Count; i++)
            {
                TabsButtons[i].transform.GetComponent<ShopTab>().SetSelectedState();
            }
            TabsButtons[newTab].transform.GetComponent<ShopTab>().SetNormalState();
            TabsButtons[newTab].transform.parent.Find("SelectFriendsBack").SetSiblingIndex(0);
            _currentTab = newTab;
        }
    }
    #endregion

    /// <summary>
    /// Flips CheckBox_SelectAll, then copies its new value into every row's CheckBox_Mode in both
    /// grids, including rows the search filter has hidden.
    /// </summary>
    public void ModeButtonOnClick()
    {
        if (gameObject.transform.FindChild("CheckBox_SelectAll").GetComponent<Toggle>().isOn)          // Check if isOn toggle mode
        {
            gameObject.transform.FindChild("CheckBox_SelectAll").GetComponent<Toggle>().isOn = false;
        }
        else
        {
            gameObject.transform.FindChild("CheckBox_SelectAll").GetComponent<Toggle>().isOn = true;
        }
        
        for (int i = 0; i < AllGridLayout.childCount; i++)
        {
            if (gameObject.transform.FindChild("CheckBox_SelectAll").GetComponent<Toggle>().isOn)
            {
                AllGridLayout.GetChild(i).FindChild("CheckBox_Mode").GetComponent<Toggle>().isOn = true;
            }
            else
            {
                AllGridLayout.GetChild(i).FindChild("CheckBox_Mode").GetComponent<Toggle>().isOn = false;
            }
        }

        for (int i = 0; i < FriendGridLayout.childCount; i++)
        {
            if (gameObject.transform.FindChild("CheckBox_SelectAll").GetComponent<Toggle>().isOn)
            {
                FriendGridLayout.GetChild(i).FindChild("CheckBox_Mode").GetComponent<Toggle>().isOn = true;
            }
            else
            {
                FriendGridLayout.GetChild(i).FindChild("CheckBox_Mode").GetComponent<Toggle>().isOn = false;
            }
        }
    }

    /// <summary>
    /// Opens on the All view with CheckBox_SelectAll on; rows keep their check state and
    /// _currentTab is left unchanged.
    /// </summary>
    public void show()
    {
        AllScrollView.SetActive(true);
        FriendsScrollView.SetActive(false);
        gameObject.transform.FindChild("CheckBox_SelectAll").GetComponent<Toggle>().isOn = true;
    }

    public void hide()
    {
        
    }
}
