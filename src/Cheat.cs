/*
 * Debug panel: its input fields set a map index, map progress and a coin amount that other code
 * reads through the getters. Buttons wipe PlayerPrefs or mark every cat owned, and an optional
 * text shows frame rate.
 */
using UnityEngine;
using UnityEngine.UI;

public class Cheat : MonoBehaviour
{
    public static Cheat instance { get; private set; }

    public GameObject cheatInterface;
    public InputField mapModifierInput;
    public InputField mapProgressInput;
    public InputField coinModifierInput;
    public Text fpsText;
    private int mapIndex = -1;
    private int mapProgress = 0;
    private int coinCheat = 0;


    private void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
    }

    void Update()
    {
        if (fpsText != null)
        {
            // Truncated to int first: a 0.016 s frame gives 62.5 and shows 62. The unscaled delta
            // ignores timeScale.
            float fps = (int)(1f / Time.unscaledDeltaTime);
            fpsText.text = "FPS: " + fps.ToString();
        }
    }

    public void ToggleCheatInterface(bool _state)
    {
        cheatInterface.SetActive(_state);
        // Opening resets the map overrides; closing grants coinCheat, which is never reset, so
        // every close grants the same amount again.
        if (_state)
        {
            mapIndex = -1;
            mapProgress = 0;
        }
        else
        {
            GameManager.instance.EarnCoin(coinCheat);
        }
    }
    public void OnClearPlayerData()
    {
        PlayerPrefs.DeleteAll();
    }
    public void OnInputMapId()
    {
        // A failed parse, such as empty text, sets mapIndex to 0 rather than -1.
        int.TryParse(mapModifierInput.text, out mapIndex);
    }
    public void OnInputMapProgress()
    {
        int.TryParse(mapProgressInput.text, out mapProgress);
    }
    public void OnInputCoinAmount()
    {
        int.TryParse(coinModifierInput.text, out coinCheat);
    }
    public void OnUnlockAllCats()
    {
        // Writes the same record format as CatManager.SaveData directly, leaving "lastcat"
        // unchanged, and adds every id to the alerts even if it is already there.
        string catPlayerPref = string.Empty;
        foreach (BumperCat _cat in CatManager.instance.GetAllBumperCats())
        {
            _cat.owned = 1;
            catPlayerPref += _cat.id + "," + _cat.currentProgress + "," + _cat.owned + "|";
            CatManager.instance.AddCatToAlert(_cat.id);
        }
        PlayerPrefs.SetString("cats", catPlayerPref);
    }
    public int GetMapIndex()
    {
        // Example: with 4 maps, an index of 4 resets to -1; negative values pass through
        // unchanged.
        if(mapIndex > GameManager.instance.GetAvailableMapCount() - 1)
        {
            mapIndex = -1;
        }
        return mapIndex;
    }
    public int GetMapProgress()
    {
        if (mapProgress > GameManager.instance.GetMapSequence().Length - 1)
        {
            mapProgress = 0;
        }
        return mapProgress;
    }
    public void ResetMapProgress()
    {
        mapProgress = 0;
    }
}
