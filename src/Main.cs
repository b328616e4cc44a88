/*
 * Static helpers for the player's gold balance, the stored reward-day counters and the difficulty
 * setting, backed by DataSystem and PlayerPrefs. Gold changes go through GiveGold and TryTakeGold,
 * which show notifications and report gold to ScoreSystem.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class Main : MonoBehaviour
{
    public static float FixedTimeScale = 1;

    /// <summary>Gives gold to the player..</summary>
    public static void GiveGold(int amount)
    {
        // After updating the balance, reports the new total to the leaderboard and then reports
        // each achievement threshold the total has reached. Every later gift reports them again.
        // For example, a total of 150 reports Get10Gold and Get100Gold.
        DataSystem.API_SetGold(DataSystem.API_GetGold() + amount);
        UIGamePlayMain.Singleton.API_ShowNotification("You received " + amount + " Gold");

        int v = DataSystem.API_GetGold();

        ScoreSystem.ReportIntScoreToLeaderboard(GameLeaderboard.Richests, v);

        if (v >= 10)
        {
            ScoreSystem.ReportFinishedAchievment(GameAchievment.Get10Gold);
        }

        if (v >= 100)
        {
            ScoreSystem.ReportFinishedAchievment(GameAchievment.Get100Gold);
        }

        if (v >= 1000)
        {
            ScoreSystem.ReportFinishedAchievment(GameAchievment.Get1000Gold);
        }
    }

    public static bool TryTakeGold(int amount)
    {
        // On a shortfall the balance is left unchanged and a notification is shown. Taking exactly
        // the full balance is allowed and leaves 0.
        int newVal = DataSystem.API_GetGold() - amount;
        if (newVal < 0)
        {
            UIGamePlayMain.Singleton.API_ShowNotification("Not enough gold!");
            return false;
        }

        DataSystem.API_SetGold(newVal);
        return true;
    }
    
    public static int GetLastRewardDayNum()
    {
        // PlayerPrefs.GetInt returns 0 for a key that was never set, so a fresh install starts at
        // day 0.
        return PlayerPrefs.GetInt("last_reward_day");
    }

    public static int GetLastRewardMonthDay()
    {
        return PlayerPrefs.GetInt("last_reward_day_month");
    }

    public static void SetRewardMonthDay(int day)
    {
        PlayerPrefs.SetInt("last_reward_day_month", day);
    }

    public static void SetRewardDayNum()
    {
        PlayerPrefs.SetInt("last_reward_day", (GetLastRewardDayNum() + 1));
    }

    public static float GetDifficulityInterpreted()
    {
        // Stored value plus one. For example, 0 gives 1 and 2 gives 3, while -1 would give 0,
        // which is replaced by 1.
        float ret = PlayerPrefs.GetInt("difficulity") + 1f;
        if (ret == 0)
        {
            ret = 1.0f;
        }

        if (float.IsNaN(ret))
        {
            ret = 1.0f;
        }

        return ret;
    }

    public static int GetDifficulityRaw()
    {
        return PlayerPrefs.GetInt("difficulity");
    }

}
