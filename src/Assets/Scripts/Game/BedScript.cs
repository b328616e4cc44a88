/*
 * Shows a floating "Sleep" 3D button over the bed, made through the gameplay UI singleton, and
 * clicking it opens the sleeping window. The bNoButton flag stops the button from being shown
 * again until forceButtonShow clears it.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;


public class BedScript: MonoBehaviour
{
	[HideInInspector]
	public MyButton3D but = null;
    [HideInInspector]
    public bool bNoButton = false;
	
	public void forceButtonHide()
	{
		bNoButton = true;
		destroyButton();
	}
    public void destroyButton()
    {
        if (but == null) return;
        Destroy(but.gameObject);
        // Clearing the reference lets setupButton create a new button later.
        but = null;
    }
    public void OnDestroy()
    {
        destroyButton();
    }
	void setupButton(string s)
	{
		if (bNoButton)
		{
			destroyButton();
			return;
		}
		// An existing button is reused, so repeated calls never stack duplicates.
		if (but == null)
		{
			but = UIGamePlayMain.Singleton.createButton3D();
		}
		but.SetButton3DPos(this.transform.position + Vector3.up);
		but.SetOwner(this.gameObject);
		but.SetButton3DText(s);
		but.gameObject.active = true;
	}
	public void OnClicked3DText()
	{
		UIGamePlayMain.Singleton.ShowSleepingWindow();
	}
    public void recreateButton()
    {
        setupButton("Sleep");
    }
	public void forceButtonShow()
	{
		bNoButton = false;
		recreateButton();
	}
	// Use this for initialization
	void Start()
	{
        recreateButton();
       
    }
    void Update()
    {
        // This runs every frame, so from the next frame on the button sits 0.4 units above the bed
        // rather than the 1 unit set in setupButton.
        if (but != null)
            but.SetButton3DPos(this.transform.position + Vector3.up * 0.4f);
    }
}
