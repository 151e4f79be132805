/*
 * Keeps the game's roster of bumper cats in two sets of copies made from the prefab array. One
 * hidden copy per cat sits under the graveyard transform and holds progress and ownership for
 * menus and lookups. A second set sits inactive under the pocket transform and serves as the
 * battle pool. Initialize builds the roster copies, loads saved cat records and alert ids from
 * PlayerPrefs, fills the pool, then rechecks DAY unlocks. Unlock checks copy counters from
 * GameManager, set owned to 1 and add the cat's id to an alert list that drives a badge object and
 * is saved under its own key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UTNotifications;

public class CatManager : MonoBehaviour
{
    public static CatManager instance { get; private set; }

    public Color activeCatMatColor;
    public Color disableCatMatColor;

    [SerializeField] private GameObject alertGO = null;
    [SerializeField] private Transform mainMenuCatPos = null;
    [SerializeField] private BumperCat[] allBumperCats = null;
    [SerializeField] private Transform bumperCatsPocket = null;
    [SerializeField] private Transform bumperCatsDummyGraveyard = null;
    private BumperCat mainMenuCat;
    /// <summary>
    /// Filled in the same order as allBumperCats, so index i refers to the same cat in both arrays;
    /// GetBumperCatsWithIAP relies on that.
    /// </summary>
    private BumperCat[] allBumperCatsDummy;
    private List<BumperCat> bumperCatPool = new List<BumperCat>();
    /// <summary>
    /// Ids of newly unlocked cats for the alert badge; duplicates are allowed and RemoveCatAlert
    /// clears all copies of an id at once.
    /// </summary>
    private List<string> alertCatId = new List<string>();
    private List<string> standbyCatId = new List<string>();
    /// <summary>
    /// Only its length, 3, is used: the number of fields in each saved cat record.
    /// </summary>
    private string[] saveDataModel;

    private void Awake()
    {
        // The first instance to wake keeps the singleton and survives scene loads; any later one
        // destroys its own GameObject.
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// The roster copies must exist before LoadData, which looks up ids in them and spawns the main
    /// menu cat from one of them.
    /// </summary>
    public void Initialize()
    {
        //For Total Achievement List
        allBumperCatsDummy = new BumperCat[allBumperCats.Length];
        for (int i = 0; i < allBumperCats.Length; i++)
        {
            BumperCat tempCat = Instantiate(allBumperCats[i], bumperCatsDummyGraveyard);
            // Roster copies keep their agent off; only pool copies get it back, through
            // TogglePooledBumperCat.
            tempCat.agent.enabled = false;
            allBumperCatsDummy[i] = tempCat;
        }
        LoadData();
        LoadAlertData();

        //For Battle Cat Pool
        bumperCatPool = new List<BumperCat>();
        for (int i = 0; i < allBumperCats.Length; i++)
        {
            BumperCat tempCat = Instantiate(allBumperCats[i], bumperCatsPocket);
            // Pool copies start inactive, which is what GetPooledBumperCat treats as free.
            tempCat.gameObject.SetActive(false);
            tempCat.agent.enabled = false;
            bumperCatPool.Add(tempCat);
        }
        // Rechecks only DAY-type cats here, and this call also writes all cat records to
        // PlayerPrefs.
        UpdateDummyCatProgress(BumperCat.UNLOCKTYPE.DAY);
    }

    public void LoadData()
    {
        saveDataModel = new string[3];
        string catPlayerPref = PlayerPrefs.GetString("lastcat");
        // With no stored "lastcat", the first roster cat becomes the main menu cat.
        if (string.IsNullOrEmpty(catPlayerPref))
        {
            SetMainMenuCat(allBumperCatsDummy[0].id);
        }
        else
        {
            SetMainMenuCat(catPlayerPref);
        }
        catPlayerPref = PlayerPrefs.GetString("cats");
        // With no saved records, roster copies keep their prefab values and a local notification
        // is scheduled for the next play time.
        if (catPlayerPref == string.Empty)
        {
            Debug.Log("PlayerPrefs for [cats] not found");
            //Schedule notif for next play time in case there is no cat data
            int getTime = GameManager.instance.GetNextPlayTime();
            string notifMessage = "Play now to get a new cat!";
            UTNotifications.Manager.Instance.ScheduleNotification(getTime, notifMessage, string.Empty, 1, null, null, 1, null);
            return;
        }
        // Records are split with GameManager.spliter_stroke and fields with
        // GameManager.spliter_coma; SaveData writes each record as "id,progress,owned|".
        string[] catDataArray = catPlayerPref.Split(GameManager.spliter_stroke, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < catDataArray.Length; i++)
        {
            string[] saveDataArray = catDataArray[i].Split(GameManager.spliter_coma, StringSplitOptions.RemoveEmptyEntries);
            // Resizing to three fields pads a short record such as "cat2,5" with null, and
            // int.TryParse on null fails and writes 0 instead of throwing; extra fields are
            // dropped.
            Array.Resize(ref saveDataArray, saveDataModel.Length);
            // A record whose id matches no roster cat is skipped.
            for (int j = 0; j < allBumperCatsDummy.Length; j++)
            {
                if (string.Equals(saveDataArray[0], allBumperCatsDummy[j].id))
                {
                    int.TryParse(saveDataArray[1], out allBumperCatsDummy[j].currentProgress);
                    int.TryParse(saveDataArray[2], out allBumperCatsDummy[j].owned);
                    break;
                }
            }
        }
    }
    public void SaveData()
    {
        string catPlayerPref = string.Empty;
        for (int i = 0; i < allBumperCatsDummy.Length; i++)
        {
            BumperCat tempCat = allBumperCatsDummy[i];
            // Example: id "a", progress 3, owned 1 appends "a,3,1|"; the trailing separator
            // disappears again through RemoveEmptyEntries on load.
            catPlayerPref += tempCat.id + "," + tempCat.currentProgress + "," + tempCat.owned + "|";
        }
        PlayerPrefs.SetString("cats", catPlayerPref);
        // Reads mainMenuCat, so SetMainMenuCat must have run first.
        PlayerPrefs.SetString("lastcat", mainMenuCat.id);
    }

    //Get/Set Main Menu Cat
    public BumperCat GetMainMenuCat()
    {
        return mainMenuCat;
    }
    public void SetMainMenuCat(string _id)
    {
        // Clears any previous main menu cat so only the new copy remains under mainMenuCatPos.
        foreach (Transform _go in mainMenuCatPos)
        {
            Destroy(_go.gameObject);
        }
        // An unknown id yields the first roster cat, so a copy is always spawned.
        BumperCat catBase = GetBumperCatWithId(_id);
        GameObject mainCatGO = Instantiate(catBase.gameObject, mainMenuCatPos);
        mainMenuCat = mainCatGO.GetComponent<BumperCat>();
        // The copy comes from a roster cat, so the player flags are set explicitly here.
        mainMenuCat.isEnemy = false;
        mainMenuCat.isMainCharacter = true;
        if (GameManager.instance.GetGrowthAdWatched())
        {
            mainMenuCat.UpdateBumperCatSize();
        }
    }

    /// <summary>
    /// Linear search with string.Compare, which is culture-sensitive; returns index 0 when nothing
    /// matches.
    /// </summary>
    public BumperCat GetBumperCatWithId(string _id)
    {
        BumperCat catBase = allBumperCatsDummy[0];
        for (int i = 0; i < allBumperCatsDummy.Length; i++)
        {
            if (string.Compare(_id, allBumperCatsDummy[i].id) == 0)
            {
                catBase = allBumperCatsDummy[i];
                break;
            }
        }
        return catBase;
    }
    public BumperCat[] GetBumperCatsWithIAP(IAPItem _iap)
    {
        List<BumperCat> bcList = new List<BumperCat>();
        for (int i = 0; i < allBumperCatsDummy.Length; i++)
        {
            // Matches against the prefab's iapID at index i but returns the roster copy at the
            // same index.
            if (string.Compare(_iap.id, allBumperCats[i].iapID) == 0)
            {
                bcList.Add(allBumperCatsDummy[i]);
            }
        }
        return bcList.ToArray();
    }
    public BumperCat[] GetAllBumperCats()
    {
        return allBumperCatsDummy;
    }

    /// <summary>
    /// Returns the live list, so changes made by callers change the pool.
    /// </summary>
    public List<BumperCat> GetPoolOfBumperCat()
    {
        return bumperCatPool;
    }

    /// <summary>
    /// Returns the first inactive pool copy, or null when every copy is active; the pool holds one
    /// copy per cat and never grows.
    /// </summary>
    public BumperCat GetPooledBumperCat()
    {
        for (int i = 0; i < bumperCatPool.Count; i++)
        {
            if (!bumperCatPool[i].gameObject.activeInHierarchy)
            {
                return bumperCatPool[i];
            }
        }
        return null;
    }
    public Transform GetBumperCatPocket()
    {
        return bumperCatsPocket;
    }
    /// <summary>
    /// Switches every pool copy and its navigation agent together.
    /// </summary>
    public void TogglePooledBumperCat(bool _state)
    {
        for (int i = 0; i < bumperCatPool.Count; i++)
        {
            bumperCatPool[i].gameObject.SetActive(_state);
            bumperCatPool[i].agent.enabled = _state;
        }
    }
    public void ResetAllPooledEnemyStats()
    {
        for (int i = 0; i < bumperCatPool.Count; i++)
        {
            bumperCatPool[i].FactoryReset();
        }
    }
    /// <summary>
    /// NONE rechecks every cat; any other value rechecks only cats with that unlock type. The
    /// result is saved either way.
    /// </summary>
    public void UpdateDummyCatProgress(BumperCat.UNLOCKTYPE _specific = BumperCat.UNLOCKTYPE.NONE)
    {
        for (int i = 0; i < allBumperCatsDummy.Length; i++)
        {
            if (_specific == BumperCat.UNLOCKTYPE.NONE)
            {
                ProgressCheckForBumperCat(allBumperCatsDummy[i]);
            }
            else
            {
                if (allBumperCatsDummy[i].unlockType == _specific)
                {
                    ProgressCheckForBumperCat(allBumperCatsDummy[i]);
                }
            }
        }
        SaveData();
    }
    /// <summary>
    /// currentProgress is overwritten with a GameManager total rather than added to. The
    /// notification and alert fire only when owned goes from 0 to 1: with maxProgress 10, reaching
    /// 12 wins unlocks once and later checks just keep owned at 1. Unlock types not listed in the
    /// switch are left unchanged.
    /// </summary>
    private void ProgressCheckForBumperCat(BumperCat _bumperCat)
    {
        switch (_bumperCat.unlockType)
        {
            case BumperCat.UNLOCKTYPE.WIN:
                _bumperCat.currentProgress = GameManager.instance.GetTotalGamesWon();
                if (_bumperCat.currentProgress >= _bumperCat.maxProgress)
                {
                    if (_bumperCat.owned == 0)
                    {
                        // WIN and PLAY pass unlockCat false to AddNotification, while the other
                        // types pass true.
                        GameManager.instance.AddNotification(unlockCat: false, entryDesc: _bumperCat.catName, entryProg: "UNLOCKED", _entrySprite: _bumperCat.catSprite);
                        AddCatToAlert(_bumperCat.id);
                    }
                    _bumperCat.owned = 1;
                }
                break;
            case BumperCat.UNLOCKTYPE.ELIM:
                _bumperCat.currentProgress = GameManager.instance.GetTotalElimCount();
                if (_bumperCat.currentProgress >= _bumperCat.maxProgress)
                {
                    if (_bumperCat.owned == 0)
                    {
                        GameManager.instance.AddNotification(unlockCat: true, entryDesc: _bumperCat.catName, entryProg: "UNLOCKED", _entrySprite: _bumperCat.catSprite);
                        AddCatToAlert(_bumperCat.id);
                    }
                    _bumperCat.owned = 1;
                }
                break;
            case BumperCat.UNLOCKTYPE.RANK:
                _bumperCat.currentProgress = GameManager.instance.GetCurrentLevel();
                if (_bumperCat.currentProgress >= _bumperCat.maxProgress)
                {
                    if (_bumperCat.owned == 0)
                    {
                        GameManager.instance.AddNotification(unlockCat: true, entryDesc: _bumperCat.catName, entryProg: "UNLOCKED", _entrySprite: _bumperCat.catSprite);
                        AddCatToAlert(_bumperCat.id);
                    }
                    _bumperCat.owned = 1;
                }
                break;
            case BumperCat.UNLOCKTYPE.DAY:
                _bumperCat.currentProgress = GameManager.instance.GetDaysPlayed();
                if (_bumperCat.currentProgress >= _bumperCat.maxProgress)
                {
                    if (_bumperCat.owned == 0)
                    {
                        GameManager.instance.AddNotification(unlockCat: true, entryDesc: _bumperCat.catName, entryProg: "UNLOCKED", _entrySprite: _bumperCat.catSprite);
                        AddCatToAlert(_bumperCat.id);
                    }
                    _bumperCat.owned = 1;
                }
                break;
            case BumperCat.UNLOCKTYPE.IAP:
                // For IAP, progress is whatever GetAllAccess returns, compared with maxProgress
                // like the counters.
                _bumperCat.currentProgress = GameManager.instance.GetAllAccess();
                if (_bumperCat.currentProgress >= _bumperCat.maxProgress)
                {
                    if (_bumperCat.owned == 0)
                    {
                        GameManager.instance.AddNotification(unlockCat: true, entryDesc: _bumperCat.catName, entryProg: "UNLOCKED", _entrySprite: _bumperCat.catSprite);
                        AddCatToAlert(_bumperCat.id);
                    }
                    _bumperCat.owned = 1;
                }
                break;
            case BumperCat.UNLOCKTYPE.PLAY:
                _bumperCat.currentProgress = GameManager.instance.GetMatchPlayed();
                if (_bumperCat.currentProgress >= _bumperCat.maxProgress)
                {
                    if (_bumperCat.owned == 0)
                    {
                        GameManager.instance.AddNotification(unlockCat: false, entryDesc: _bumperCat.catName, entryProg: "UNLOCKED", _entrySprite: _bumperCat.catSprite);
                        AddCatToAlert(_bumperCat.id);
                    }
                    _bumperCat.owned = 1;
                }
                break;
        }
    }

    private void LoadAlertData()
    {
        string catPlayerPref = PlayerPrefs.GetString("alert");
        // With nothing stored, the alert list stays empty and the badge keeps its scene state.
        if (catPlayerPref == string.Empty)
        {
            Debug.Log("PlayerPrefs for [alert] not found");
            return;
        }
        string[] alertDataArray = catPlayerPref.Split(GameManager.spliter_stroke, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < alertDataArray.Length; i++)
        {
            alertCatId.Add(alertDataArray[i]);
        }
        // Shows the badge when at least one stored id was loaded.
        if (alertCatId.Count > 0)
        {
            ToggleAlertGO(true);
        }
    }
    /// <summary>
    /// Writes each id followed by "|", so ids a and b give "a|b|"; an empty list writes an empty
    /// string, which LoadAlertData reads as no alerts.
    /// </summary>
    private void SaveAlertData()
    {
        string catPlayerPref = string.Empty;
        for (int i = 0; i < alertCatId.Count; i++)
        {
            catPlayerPref = catPlayerPref + alertCatId[i] + "|";
        }
        PlayerPrefs.SetString("alert", catPlayerPref);
    }
    public void ToggleAlertGO(bool _state)
    {
        alertGO.SetActive(_state);
    }
    public int GetCatAlertCount()
    {
        return alertCatId.Count;
    }
    public bool CheckForCatIdInAlert(string _catId)
    {
        bool foundCatId = false;
        for (int i = 0; i < alertCatId.Count; i++)
        {
            if (string.Compare(_catId, alertCatId[i]) == 0)
            {
                foundCatId = true;
                break;
            }
        }
        return foundCatId;
    }
    /// <summary>
    /// Does not check for duplicates, and saves right away.
    /// </summary>
    public void AddCatToAlert(string _catId)
    {
        alertCatId.Add(_catId);
        ToggleAlertGO(true);
        SaveAlertData();
    }
    public void StandbyToRemoveCatAlert(string _catId)
    {
        standbyCatId.Add(_catId);
    }
    /// <summary>
    /// The standby list is not cleared here, so a later call repeats the same removals.
    /// </summary>
    public void RemoveStandbyCatAlert()
    {
        for (int i = 0; i < standbyCatId.Count; i++)
        {
            RemoveCatAlert(standbyCatId[i]);
        }
    }
    public void RemoveCatAlert(string _id)
    {
        // Iterates backwards so RemoveAt does not skip the entry after a removed one; every copy
        // of the id is removed. The badge is not hidden here, even when the list becomes empty.
        for (int i = alertCatId.Count - 1; i >= 0; i--)
        {
            if (string.Compare(_id, alertCatId[i]) == 0)
            {
                alertCatId.RemoveAt(i);
            }
        }
        SaveAlertData();
    }
}
