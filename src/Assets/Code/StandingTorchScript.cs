/*
 * Manages a torch's child objects. Start finds the Fire, FireEx and light children, and setEnabled
 * toggles the fire effects. Update switches the light on only before 6 or after 18 on the day
 * timeline.
 */
using UnityEngine;

public class StandingTorchScript : MonoBehaviour {

    GameObject fire;
    GameObject fireEx;
    GameObject light;

	// Use this for initialization
	void Start () {
        fire = transform.FindChild("Fire").gameObject;
        fireEx = fire.transform.FindChild("FireEx").gameObject;
        light = fireEx.transform.GetChild(0).gameObject;
	}

    public void setEnabled(bool b)
    {
        fire.active = b;
        fireEx.active = b;
    }
	
	// Update is called once per frame
	void Update () {
        float tm = CoreGameplay.Singleton.timeofdaymanager.timeline;

        if(tm < 6.0f || tm > 18)
        {
            light.active = true;
        }
        else
        {
            light.active = false;
        }
	}
}
