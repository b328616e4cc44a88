/*
 * Fades a queue entry's canvas group from its starting alpha, then detaches and deactivates the
 * entry once alpha drops below zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewQueueItem : MonoBehaviour
{
	public Text Name;
    public Text Num;
    public float alpha=0.0f;
    public CanvasGroup cnvsGroup;
	
	// Update is called once per frame
	void Update ()
    {
        // The step is per frame rather than per second. Starting from alpha 1, the fade takes
        // about 100 frames.
        alpha -= 0.01f;
        if (alpha < 0)
        {
            cnvsGroup.alpha = 0;
            gameObject.transform.SetParent(null);
            gameObject.SetActive(false);
        }
        cnvsGroup.alpha = alpha;
	}
}
