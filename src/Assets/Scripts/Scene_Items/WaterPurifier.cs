/*
 * Runs a timed water purifier through three states. While Empty, it shows hints for the mug in
 * hand. While Purifying, Update counts timeLeft down. When Ready, it offers a 3D button that
 * collects a drinkable water mug and returns the purifier to Empty. setState keeps the child mug
 * models, the fire and the pickup button in step with the state. readFrom and writeTo save and
 * restore the state and then timeLeft.
 */
using UnityEngine;
using System.IO;

public class WaterPurifier : MonoBehaviour {

    [HideInInspector]
	public WaterPurifierState state;
    [HideInInspector]
	public float timeLeft;
    [HideInInspector]
	public MyButton3D but;

	GameObject fire;

	public void OnDestroy() {
		destroyButton();
	}

	/// <summary>
	/// Reuses an existing button, whatever kind it is, and creates a hint or a clickable button
	/// only when none exists; either way it is placed one unit above the purifier.
	/// </summary>
	void setupButton(string s, bool isHintOnly = false) {
		if (but == null) {
			if (isHintOnly)
					but = UIGamePlayMain.Singleton.createHint3D ();
			else
					but = UIGamePlayMain.Singleton.createButton3D ();
		}
		but.SetButton3DPos(transform.position + Vector3.up);
        but.SetOwner(gameObject);
		but.SetButton3DText(s);
		but.gameObject.active = true;
	}

	public void destroyButton() {
		if (but == null) {
			return;
		}
		Destroy(but.gameObject);
		but = null;
	}

	public void onPlayerItemInHand(ItemType t) {
		// Hints appear only while Empty; holding any other item removes the button, and in other
		// states this call changes nothing.
		if (state == WaterPurifierState.Empty) {
						if (t == ItemType.EmptyMug) {
                setupButton("Hint: Fill mug with salt water and use on the purifier.",true);
						} else if (t == ItemType.SaltWaterMug) {
                setupButton("Hint: Use salt water mug here to purify water.", true);
						} else
				destroyButton();
		}
	}

	void setState(WaterPurifierState s) {
		if (s == WaterPurifierState.Empty) {
			transform.FindChild("mug_water_src").gameObject.active = false;
			transform.FindChild("mug_water_dst").gameObject.active = false;
			transform.FindChild("mug_body_dst").gameObject.active = false;
		} else if (s == WaterPurifierState.Purifying) {
			fire.active = true;
			transform.FindChild("mug_water_src").gameObject.active = true;
			transform.FindChild("mug_water_dst").gameObject.active = false;
			transform.FindChild("mug_body_dst").gameObject.active = true;
		} else if (s == WaterPurifierState.Ready) {
			fire.active = false;
			transform.FindChild("mug_water_src").gameObject.active = false;
			transform.FindChild("mug_water_dst").gameObject.active = true;
			transform.FindChild("mug_body_dst").gameObject.active = true;
			setupButton("Pickup drinkable water.");
		}
		state = s;
	}

	public void startPurifier() {
		if (state != WaterPurifierState.Empty) {
            return;
		}
		destroyButton();
		// Update subtracts frame time from this; at 60 frames per second that is about 1800 frames
		// before the purifier turns Ready.
		timeLeft = 30f;
		setState( WaterPurifierState.Purifying );
	}

	void setupFireIfNeeded() {
		if (fire == null) {
			fire = transform.Find("Fire").gameObject;
			fire.active = false;
		}
	}

	private void Start() {
		if (state == WaterPurifierState.Empty) {
			setState (WaterPurifierState.Empty);
			setupFireIfNeeded ();
		}

	}

	public void OnClicked3DText() {
		if (state == WaterPurifierState.Ready) {
			destroyButton();
			InventorySystem.Singleton.addItem(ItemType.DrinkableWaterMug, 1, false);
			if (!PlayerSystem.Singleton.hasActiveItem() ) {
				PlayerSystem.Singleton.setActiveItem(ItemType.DrinkableWaterMug, false);
			}
			setState( WaterPurifierState.Empty);
		}
	}

	void Update () {
		if(state == WaterPurifierState.Purifying) {
			timeLeft -= Time.deltaTime;
			// Strictly below zero, so the Ready switch happens on the first frame after the full
			// 30 seconds have passed.
			if (timeLeft < 0) {
				//end purifier.
                Debug.Log ("PURRREADY!!");
			setState( WaterPurifierState.Ready);
			}
		}

}

	public void readFrom(BinaryReader br) {
		// The fire must be found before setState, because the Purifying and Ready branches switch
		// it on or off.
		setupFireIfNeeded ();
		state = (WaterPurifierState)br.ReadInt32 ();
					timeLeft = br.ReadSingle ();
		setState (state);
	}
	
	public void writeTo(BinaryWriter bw) {
		bw.Write ((int)state);
		bw.Write (timeLeft);
	}


}
