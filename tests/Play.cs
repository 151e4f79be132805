using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The base of every test class: each test starts a clean game (memory-only saves, the stand-ins'
/// statics reset, the host's scene) and fails if the game logged an error. Helpers drive the game
/// as the host's commands do.
/// </summary>
public abstract class Play : IDisposable
{
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
    readonly StringWriter log = new StringWriter();
    readonly TextWriter console = Console.Out;

    protected Play()
    {
        Console.SetOut(log);
        PlayerPrefs.UseFile(null);
        IronSource.adsAvailable = true;
        IronSource.Agent.rewardedVideosShown = IronSource.Agent.interstitialsShown = 0;
        UnityPurchasing.approvePurchases = false;
        UnityPurchasing.prices.Clear();
        var n = UTNotifications.Manager.Instance;
        n.scheduled.Clear();
        n.badge = n.hideAllCount = 0;
        Scene.Start();
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Assert.DoesNotContain("[error]", log.ToString());
    }

    protected static GameManager G => GameManager.instance;
    protected static CatManager Cats => CatManager.instance;
    protected static ShopManager Shop => ShopManager.instance;
    protected static AudioManager Audio => AudioManager.instance;
    protected static DailyMissionManager Daily => DailyMissionManager.instance;
    protected static string Today => DateTime.UtcNow.ToString("yyyy-MM-dd");

    /// <summary>A restart: the saves are kept, the scene is built and loaded again.</summary>
    protected static void Restart() => Scene.Start();

    protected static void Run(float _seconds) => Engine.Run(_seconds);

    /// <summary>A host command line ("set A.b.c v", "drag 800 200", "show"...), then a frame as the host does.</summary>
    protected static string Cmd(string _line)
    {
        string[] words = _line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string result = Program.Command(words, _line);
        if (words[0] != "show" && words[0] != "wait" && words[0] != "drag")
        {
            Engine.Frame();
        }
        return result;
    }

    /// <summary>The host's "show": the screen's lines (and what played since the last show).</summary>
    protected static string[] Show() => Cmd("show").Split('\n');

    protected static void Shows(string _line) => Assert.Contains(_line, Show());

    protected static T F<T>(object _owner, string _name)
    {
        for (Type t = _owner.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(_name, Any);
            if (f != null)
            {
                return (T)f.GetValue(_owner);
            }
        }
        throw new MissingFieldException(_name);
    }

    protected static bool On(GameObject _go) => _go.activeInHierarchy;

    protected static bool On(Component _c) => _c.gameObject.activeInHierarchy;

    protected static string Save(string _key) => PlayerPrefs.GetString(_key);

    /// <summary>A player save: name|coin|level|exp|won|elims|days|playTime|allAccess|noAds|played|rated|mapProgress|grandPrix.</summary>
    protected static void SavePlayer(string _name = "Player", int _coin = 0, int _exp = 0, int _won = 0, int _elims = 0, int _days = 1, int _played = 0, int _map = 0, string _playTime = null, int _rated = 0)
    {
        _playTime ??= DateTime.UtcNow.AddHours(12).ToString();
        PlayerPrefs.SetString("player", $"{_name}|{_coin}|0|{_exp}|{_won}|{_elims}|{_days}|{_playTime}|0|0|{_played}|{_rated}|{_map}|0|");
    }

    protected static string PlayerField(int _index) => Save("player").Split('|')[_index];

    protected static BumperCat Player => Cats.GetMainMenuCat();

    protected static BumperCat[] Bots => F<System.Collections.Generic.List<BumperCat>>(G, "inMatchBumperCat").Where(_c => _c.isEnemy).ToArray();

    protected static GameObject Water => Engine.Objects.First(_go => _go.name == "Water" && _go.activeInHierarchy);

    /// <summary>Start a match and wait until it is on (closing the first match's newbie panel).</summary>
    protected static void StartMatch()
    {
        G.OnStartButton();
        Run(2.3f);
        if (On(G.newbiePanel))
        {
            G.ToggleNewbiePanel(false);
            Run(0.6f);
        }
        Run(3.8f);
        Assert.True(G.GetIsMatchStarted());
    }

    /// <summary>A cat bumped by another, then into the water.</summary>
    protected static void BumpOff(BumperCat _hitter, BumperCat _victim)
    {
        if (_hitter != null)
        {
            Engine.Collide(_hitter.gameObject, _victim.gameObject);
        }
        Engine.Trigger(_victim.gameObject, Water);
    }

    /// <summary>The player bumps off every bot; the result panel is up.</summary>
    protected static void Win()
    {
        foreach (BumperCat bot in Bots)
        {
            BumpOff(Player, bot);
        }
        Run(5.5f);
    }

    /// <summary>The player falls in first and declines the ad; the result panel is up.</summary>
    protected static void Lose(BumperCat _hitter = null)
    {
        BumpOff(_hitter, Player);
        Run(1.6f);
        G.RejectToSaveCatWithAds();
        Run(2.5f);
    }

    /// <summary>Quit the result: the rewards fly and are earned.</summary>
    protected static void Quit()
    {
        G.OnQuitMatchButton();
        Run(2f);
    }
}
