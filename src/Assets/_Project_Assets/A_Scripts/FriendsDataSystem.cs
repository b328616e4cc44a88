/*
 * Keeps one PlayerPrefs int per friend id, under "invited_" plus the id; an id never set reads as
 * not invited.
 */
using UnityEngine;

// Remembers which friends were invited already.
public static class FriendsDataSystem
{
    public static bool IsInvited(string friendId)
    {
        return PlayerPrefs.GetInt("invited_" + friendId) == 1;
    }

    public static void SetInvited(string friendId)
    {
        PlayerPrefs.SetInt("invited_" + friendId, 1);
    }
}
