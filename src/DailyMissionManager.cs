using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Singleton that keeps one mission a UTC day, picked at random from missions, with its progress,
/// the cats used that day and whether its reward was collected.
/// </summary>
public class DailyMissionManager : MonoBehaviour
{
    public static DailyMissionManager instance { get; private set; }

    public enum MISSIONTYPE { KILLCOUNT, MATCHWIN, WINROW, MATCHCOUNT, KILLPERMATCH, CATUSED }

    [Serializable]
    public class DailyMission
    {
        public MISSIONTYPE missionType;
        public string description;
        public int maxProgress;
        public int reward;
        public int currentProgress;
    }

    public List<DailyMission> missions;

    [Header("Main Menu UI")]
    public Text missionText;
    public Text progressText;
    public Image progressBar;
    public Button collectButton;
    public GameObject completedMark;

    private string missionDate;
    private int missionIndex;
    private bool collected;
    private List<string> catsUsed = new List<string>();

    private void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
    }

    public void Initialize()
    {
        LoadData();
        UpdateMainMenuDailyUI();
    }

    static string Today()
    {
        return DateTime.UtcNow.ToString("yyyy-MM-dd");
    }

    /// <summary>
    /// Stores "date|missionIndex|progress|collected|catId,catId," under the key "daily";
    /// collected is 1 or 0.
    /// </summary>
    void SaveData()
    {
        string dailyStr = missionDate + "|" + missionIndex + "|" + GetTodayMission().currentProgress + "|"
            + (collected ? 1 : 0) + "|";

        foreach (string catId in catsUsed)
        {
            dailyStr += catId + ",";
        }

        PlayerPrefs.SetString("daily", dailyStr);
    }

    /// <summary>
    /// A missing save or one from an earlier day starts a new mission.
    /// </summary>
    void LoadData()
    {
        string[] dataSplitted = PlayerPrefs.GetString("daily").Split(GameManager.spliter_stroke);

        if (dataSplitted.Length < 5 || dataSplitted[0] != Today())
        {
            PickNewMission();
            return;
        }

        missionDate = dataSplitted[0];
        missionIndex = int.Parse(dataSplitted[1]);
        GetTodayMission().currentProgress = int.Parse(dataSplitted[2]);
        collected = dataSplitted[3] == "1";
        catsUsed = new List<string>(dataSplitted[4].Split(GameManager.spliter_coma, StringSplitOptions.RemoveEmptyEntries));
    }

    void PickNewMission()
    {
        missionDate = Today();
        missionIndex = UnityEngine.Random.Range(0, missions.Count);
        GetTodayMission().currentProgress = 0;
        collected = false;
        catsUsed.Clear();
        SaveData();
    }

    /// <summary>
    /// Also called when the app comes back from the background: a later day starts its new mission
    /// here.
    /// </summary>
    public void UpdateMainMenuDailyUI()
    {
        if (missionDate != Today())
        {
            PickNewMission();
        }

        DailyMission mission = GetTodayMission();
        missionText.text = mission.description;
        progressText.text = mission.currentProgress + "/" + mission.maxProgress;
        progressBar.fillAmount = (float)mission.currentProgress / mission.maxProgress;
        collectButton.interactable = GetIsTodayMissionCompleted() && !collected;
        completedMark.SetActive(collected);
    }

    public bool CheckTodayMissionType(MISSIONTYPE _type)
    {
        return GetTodayMission().missionType == _type;
    }

    /// <summary>
    /// _delta may be negative; the progress stays within 0..maxProgress.
    /// </summary>
    public void UpdateTodayMission(int _delta)
    {
        DailyMission mission = GetTodayMission();
        mission.currentProgress = Mathf.Clamp(mission.currentProgress + _delta, 0, mission.maxProgress);
        SaveData();
        UpdateMainMenuDailyUI();
    }

    public bool GetIsTodayMissionCompleted()
    {
        return GetTodayMission().currentProgress >= GetTodayMission().maxProgress;
    }

    public void ResetTodayMissionProgress()
    {
        GetTodayMission().currentProgress = 0;
        SaveData();
        UpdateMainMenuDailyUI();
    }

    /// <summary>
    /// The entry of missions itself: today's progress is kept in it.
    /// </summary>
    public DailyMission GetTodayMission()
    {
        return missions[missionIndex];
    }

    /// <summary>
    /// True the first time a cat is used today.
    /// </summary>
    public bool UpdateCatUsed(string _id)
    {
        if (catsUsed.Contains(_id))
        {
            return false;
        }
        catsUsed.Add(_id);
        SaveData();
        return true;
    }

    /// <summary>
    /// The collect button's handler: a completed mission's reward is granted once.
    /// </summary>
    public void OnCollectDailyReward()
    {
        if (!GetIsTodayMissionCompleted() || collected)
        {
            return;
        }

        collected = true;
        SaveData();
        GameManager.instance.EarnCoin(GetTodayMission().reward);
        AudioManager.instance.PlayDailyCollectSFX();
        UpdateMainMenuDailyUI();
    }
}
