/*
 * Holds inspector-set data and UI references for one daily-reward entry, with no behaviour of its
 * own.
 */
using UnityEngine.UI;
using UnityEngine;

public class DailyRewardItem : MonoBehaviour
{
    public int day;
    public int amount;
    
    public GameObject Checkmark;

    public Text TxtAmount;
    public Text TxtDay;
}
