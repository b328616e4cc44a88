/*
 * A built raft piece holds its type, its cost as parallel arrays (reqTypes[i] needs reqCnts[i]),
 * health that hits and shark bites lower, and its grid place; when destroyed it reports itself to
 * BuildSystem.
 */
using UnityEngine;

public class Buildable : MonoBehaviour
{
    public BuildableType type;
    public ItemType[] reqTypes = new ItemType[0];
    public int[] reqCnts = new int[0];
    public int health = 100;
    public int sharkBiteDamage = 20;

    [HideInInspector]
    public int gridX;
    [HideInInspector]
    public int gridY;
    [HideInInspector]
    public int gridZ;
    [HideInInspector]
    public int rotIndex;

    public string getStringName()
    {
        if (type == BuildableType.Floor_Catcher)
        {
            return "Items Net";
        }
        return UIInventory.HELPER_FormatFixEnumStringToSpaced(type.ToString().Replace("_", string.Empty));
    }

    /// <summary>
    /// Returns true on the hit that takes health to 0 or below and destroys the object; at 100
    /// health, the fifth 20-point bite does it.
    /// </summary>
    public bool applyDamage(int d)
    {
        health -= d;
        if (health > 0)
        {
            return false;
        }
        Destroy(gameObject);
        return true;
    }

    public bool applySharkDamage()
    {
        return applyDamage(sharkBiteDamage);
    }

    public void OnDestroy()
    {
        if (BuildSystem.Singleton != null)
        {
            BuildSystem.Singleton.onBuildableDestroyed(this);
        }
    }
}
