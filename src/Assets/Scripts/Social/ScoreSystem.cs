/*
 * Keeps a local cache of achievement completion flags and sends achievements and leaderboard
 * scores through Unity's Social API. Awake fills the cache with one entry per GameAchievment
 * value, then either authenticates the local user or, if already signed in, loads achievement
 * states. Those asynchronous callbacks copy the server's completed flags into matching cache
 * entries by id. ReportFinishedAchievment checks the cache first, so an achievement already marked
 * complete is not reported again. Both static reporting methods call through Singleton, so Init
 * must run before either is used.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;

//Leaderboard names
public enum GameLeaderboard
{
    ZenFinalScore,
    /// <summary>
    /// Richests takes the same underlying value as ZenFinalScore, so both names select the same
    /// leaderboard id.
    /// </summary>
    Richests = ZenFinalScore,
        
}

/// <summary>
/// One cache entry that pairs an achievement id string with whether it is known to be completed.
/// </summary>
internal class IOSAchievement
{
    public string id;
    public bool completed;
}

public class ScoreSystem : ISystem
{
    public static ScoreSystem Singleton;

    /// <summary>
    /// Static, so every instance and every static method shares one cache; entries are only added
    /// here and never removed.
    /// </summary>
    static List<IOSAchievement> Achievemenets = new List<IOSAchievement>();

    public static string LeaderboardRichests = "rft.leaderboard.richests";
    public static string LEADERBOARD_INVITED_FRIENDS_ID = "rft.achievement.firstmap";


    int numOfTriesToFetch = 0;

    /// <summary>
    /// Sets Singleton, which onProgressReported is called through in ReportIntScoreToLeaderboard
    /// and ReportFinishedAchievment.
    /// </summary>
    public override void Init()
    {
        Singleton = this;
        IsLoaded = true;
    }

	void Awake () {
        // Casting each int back to GameAchievment assumes the enum values run without gaps from 0
        // up to GameAchievmentsCount.
        for (int i = 0; i < (int)GameAchievment.GameAchievmentsCount; i++)
        {
            GameAchievment gach = (GameAchievment)i;
            string id = GetAchievmentIdFromName(gach);
            IOSAchievement a = new IOSAchievement();
            a.completed = false;
            a.id = id;
            Achievemenets.Add(a);
        }
        // Called only after the cache is filled, so the load callbacks find entries to update.
        Auth();
	}

    private void AuthGameCenter()
    {
        // Authenticate completes asynchronously, so the cache still holds false flags until this
        // callback and the nested load finish.
        Social.localUser.Authenticate((bool success) =>
        {
            if (success)
            {
                Debug.Log("Authentication successful");
                Social.LoadAchievements((achievements) =>
                {
                // An empty result leaves every cached flag at false.
                if (achievements.Length == 0)
                {
                } else
                {
                    // Server achievements whose id has no cache entry are ignored; the inner break
                    // stops at the first matching entry.
                    foreach (IAchievement ac in achievements)
                    {
                        foreach (IOSAchievement aa in Achievemenets)
                        {
                            if (aa.id == ac.id)
                            {
                                aa.completed = ac.completed;
                                break;
                            }
                        }
                    }
                }
                }); //LOADED
            }
            else
            {
                Debug.Log("Authentication failed");
            }
        });
    }
    
    /// <summary>
    /// Linear search by id; an id missing from the cache returns false, so a report for it will
    /// still be sent.
    /// </summary>
    static bool IsAchievmentIdCompleted(string id)
    {
        foreach (IOSAchievement a in Achievemenets)
        {
            if (id == a.id)
            {
                return a.completed;
            }
        }
        //This return value should nevet be called
        return false;
    }

    void onProgressReported(bool result)
    {
        if (result) { Debug.Log("Successfully reported progress"); }
        else { Debug.Log("Failed to report progress"); }
    }

    public void Auth()
    {
        // Skips a new sign-in when the user is already authenticated and only refreshes
        // achievement states.
        if (Social.localUser.authenticated)
            FetchAchievments();
        else
            AuthGameCenter();
    }

    /// <summary>
    /// Does the same cache merge as the load inside AuthGameCenter, but only when the user is
    /// already authenticated.
    /// </summary>
    static void FetchAchievments()
    {
        if (Social.localUser.authenticated)
        {
            Social.LoadAchievements((achievements) =>
            {
                foreach (IAchievement ac in achievements)
                {
                    foreach (IOSAchievement aa in Achievemenets)
                    {
                        if (aa.id == ac.id)
                        {
                            aa.completed = ac.completed;
                            break;
                        }
                    }
                }
            }); //LOADED
        }
    }


    public void onAuthedFromiOS(bool result)
    {
        if (Social.localUser.authenticated)
        {
        }
    }
    
    public void OpenLeaderboardUI()
    {
    }


    public void OpenAchievmentsUI()
    {
    }

    public void ProcessAuthentication(bool success)
    {
    }

    /// <summary>
    /// Maps each achievement to its platform id; these strings must match the ids the Social
    /// backend returns, or the cache merge never updates those entries.
    /// </summary>
    static string GetAchievmentIdFromName(GameAchievment name)
    {
        switch (name)
        {
            case GameAchievment.FirstMap:
                return "rft.achievement.firstmap";
            case GameAchievment.Get10Gold:
                return "rft.achievment.get10gold";
            case GameAchievment.Get100Gold:
                return "rft.achievment.get100gold";
            case GameAchievment.Get1000Gold:
                return "rft.achievment.get1000gold";
            case GameAchievment.Get5ItemsInInv:
                return "rft.achievment.5itemsinventory";
            case GameAchievment.Get20ItemsInInv:
                return "rft.achievment.pickup20items";
            case GameAchievment.GetKilledByShark:
                return "rft.achievment.killedbyshark";
            case GameAchievment.CraftYourFirstItem:
                return "rft.achievent.craftfirstitem";
            case GameAchievment.BuyFirstItemForGold:
                return "rft.achievment.buyfirstitemforgold";
            case GameAchievment.BuyAnyExtras:
                return "rft.achievmentbuyanyextras";
            case GameAchievment.GetYourFirstPlank:
                return "rft.achievment.firstplank";
            case GameAchievment.Get100Planks:
                return "rft.achievment.get100planks";
            case GameAchievment.UseHammerFirstTime:
                return "rft.achiement.usehammerfirsttime";
            case GameAchievment.DefendRaftFromShark:
                return "rft.achievment.defendraftfromshark";
            case GameAchievment.DefendYourselfFromShark:
                return "rft.achievement.defeindyourselffromshark";
            case GameAchievment.HideAnyItemInChest:
                return "rft.achievement.hideanyiteminchest";
            case GameAchievment.GoToSleep:
                return "rtf.achievement.sleep";
            default:
                break;
        }
        // Values without a case fall through to a single-space id.
        return " ";
    }

    static string GetLeaderboardIdFromName(GameLeaderboard name)
    {
        switch (name)
        {
            case GameLeaderboard.ZenFinalScore:
                return "rft.leaderboard.richests";
        
            default:
                break;
        }
        return " ";
    }

    /// <summary>
    /// The score goes to the id chosen in GetLeaderboardIdFromName, and the result is logged
    /// through the Singleton's callback.
    /// </summary>
    public static void ReportIntScoreToLeaderboard(GameLeaderboard leaderboard, long score)
    {
        Social.ReportScore(score, GetLeaderboardIdFromName(leaderboard), Singleton.onProgressReported);
    }

    /// <summary>
    /// Changes only the local cache; nothing is sent to the platform here.
    /// </summary>
    static void FlagAchievmentCompleted(string id)
    {
        foreach (IOSAchievement a in Achievemenets)
        {
            if (id == a.id)
            {
                a.completed = true;
                break;
            }
        }
    }

    public static void ReportFinishedAchievment(GameAchievment ach)
    {      
        string id = GetAchievmentIdFromName(ach);
        // Avoids sending progress again for an achievement the cache already marks as done.
        if (IsAchievmentIdCompleted(id))
            return;
        // Progress 100 reports the achievement as fully complete.
        Social.ReportProgress(id, 100, (bool result) =>
        {
            Singleton.onProgressReported(result);
            // The cache is updated only on success, so after a failed report the next call tries
            // again.
            if (result)
                FlagAchievmentCompleted(id);
        });
    }
}
