/*
 * Drives the running game through text commands, stubbed touches and button handlers to check
 * pausing, saving on pause and exit, time-of-day effects, event sounds, audio volumes by height,
 * joystick and touch movement, and screen-space buttons that follow placed furniture. Each test
 * starts from NewMap and steps frames explicitly, so every assertion reads the state after a fixed
 * number of frames. Reload starts a fresh session on the same data folder, so anything it finds
 * must have been saved by the session before it. The helpers at the top and bottom read the player
 * position and the names of played effect clips, add touches, and place furniture with USE.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Issue 3, jobs 5-8: the menu, day and night, sound, movement and the 3D buttons.
public class MenuDayNightSoundMovementTests : GameTest
{
    static Vector3 PlayerPos => PlayerMovement.Singleton.transform.position;
    /// <summary>
    /// Names of every clip recorded on the player effects source, oldest first, so a test can check
    /// the last one or the last few.
    /// </summary>
    static string[] FX => SoundSystem.Singleton.AudioSource_PlayerFX.StubPlayed.Select(c => c.name).ToArray();

    /// <summary>
    /// Adds one touch built from the given field list; it stays in Input.StubTouches until a test
    /// clears it or overwrites entry 0.
    /// </summary>
    void Touch(string fields) => Do("call Input.StubTouches.Add {" + fields + "}");

    // A fresh player session (same data folder) that loads the map from the map list.
    void Reload(string map)
    {
        RaftScene.Boot();
        // Two frames after the map click give the loaded map time to be in place before the caller
        // asserts on it.
        Do("call DefaultButtonHandler[Show_MapList].OnClicked", "call DefaultButtonHandler[" + map + "].OnClicked", "frames 2");
    }


    // Looks down (yaw in degrees) and places a furniture item on the raft floor with USE.
    void Place(ItemType type, float yaw)
    {
        Give(type, 1);
        // Tilts the view 60 degrees down, turns by the given angle, waits 60 frames for the view
        // to settle, then holds the item; the two frames after that let the held item appear
        // before Use.
        Do("call PlayerMovement.setRotY -60", "call PlayerMovement.setRotX " + yaw, "frames 60", "call PlayerSystem.setActiveItem " + type + " true", "frames 2");
        Use(1, 1);
        Assert.Equal("Congratulations, you have build a " + type + "!", LastNotification);
    }

    [Fact]
    public void PauseSavesAndStopsTimeResumeGoesOnExitSaves()
    {
        // Pause has to stop fixed time and freeze needs, and Resume has to start them again. The
        // planks count proves that pause wrote the save, because Reload starts from disk.
        NewMap();
        Give(ItemType.Plank, 7);
        Do("call DefaultButtonHandler[Pause].OnClicked");
        Assert.Equal(0f, Main.FixedTimeScale);
        Assert.Equal("True", Get("UIGamePlayMain.Overlay_Menu.activeSelf"));
        Assert.Equal("True", Get("UIGamePlayMain.ResumeBtn.gameObject.activeInHierarchy"));
        Assert.Equal("False", Get("UIGamePlayMain.Hud.activeSelf"));
        float food = PlayerLifeFunctionsSystem.Singleton.food.cur;
        Frames(120);
        // With fixed time at 0, food must read exactly the same after 120 frames.
        Assert.Equal(food, PlayerLifeFunctionsSystem.Singleton.food.cur);

        Do("call DefaultButtonHandler[Resume].OnClicked");
        Assert.Equal(1f, Main.FixedTimeScale);
        Assert.Equal("False", Get("UIGamePlayMain.Overlay_Menu.activeSelf"));
        Assert.Equal("True", Get("UIGamePlayMain.Hud.activeSelf"));
        Frames(120);
        Assert.True(PlayerLifeFunctionsSystem.Singleton.food.cur < food);

        Reload("Raft1");
        // 7 planks after Reload can only come from the save written when Pause was clicked.
        Assert.Equal(7, Count(ItemType.Plank));
        Give(ItemType.Plank, 3);
        Do("call Button[GameExitButton].onClick.Invoke");
        Assert.True(Application.StubQuitRequested);
        Reload("Raft1");
        // 7 planks saved on pause plus 3 more given before exit makes 10, so the exit button saved
        // as well as asking to quit.
        Assert.Equal(10, Count(ItemType.Plank));
        AssertNoException();
    }

    [Fact]
    public void TimeOfDayColoursWaterLightsTorchesAndTurnsTheSun()
    {
        NewMap();
        // Sets the clock to the given hour with the invariant culture, so 6.5 is written with a
        // dot whatever the machine's culture. It then shows the water horizon colour one frame
        // later.
        string Water(float hour)
        {
            Do("set TimeOfDayManager.timeline " + hour.ToString(System.Globalization.CultureInfo.InvariantCulture), "frames 1");
            return HostCommands.Show(Find<MeshRenderer>("WaterPlane").material.GetColor("_horizonColor"));
        }
        Assert.Equal("0.05,0.1,0.2,0", Water(2));
        Assert.Equal("0.125,0.3,0.45,0", Water(6.5f));
        Assert.Equal("0.2,0.5,0.7,0", Water(12));
        // Hours 6.5 and 19 give the same colour, halfway between night at 2 and noon at 12 in
        // every channel: red 0.05 to 0.2 gives 0.125.
        Assert.Equal("0.125,0.3,0.45,0", Water(19));

        Place(ItemType.StandingTorch, 0);
        // A standing torch's light is on at night, off at noon and back on at 5.9.
        Assert.Equal("True", Get("GameObject[Light].activeInHierarchy"));
        Water(12);
        Assert.Equal("False", Get("GameObject[Light].activeInHierarchy"));
        Water(5.9f);
        Assert.Equal("True", Get("GameObject[Light].activeInHierarchy"));

        var sun = Find<DayNightCycle>();
        Vector3 at = sun.transform.position;
        Do("set DayNightCycle.allRot 180", "frames 61");
        float rot = float.Parse(Get("DayNightCycle.allRot"));
        // After 61 frames the rotation has moved on from 180 into 190 to 200. Dividing by 15 turns
        // it into an hour, for example 195 / 15 = 13, which must equal GetCurHour.
        Assert.InRange(rot, 190, 200);
        Assert.Equal(rot / 15, sun.GetCurHour());
        Assert.True(Vector3.Distance(at, sun.transform.position) > 1);
        // The sun moves more than 1 unit but keeps its distance from the origin to 2 decimals, so
        // it turns around the origin.
        Assert.Equal(at.magnitude, sun.transform.position.magnitude, 2);
        Assert.True(sun.light.enabled);
        Assert.Equal(LightShadows.Soft, sun.light.shadows);
        Do("set DayNightCycle.allRot 275", "frames 61");
        Assert.False(sun.light.enabled);
        // At 275 the sun light is off with no shadows. At 355 it is still off and one day has
        // passed. At 65 it is on again with soft shadows.
        Assert.Equal(LightShadows.None, sun.light.shadows);
        Do("set DayNightCycle.allRot 355", "frames 61");
        Assert.Equal(1, sun.GetDaysPassed());
        Assert.False(sun.light.enabled);
        Do("set DayNightCycle.allRot 65", "frames 61");
        Assert.True(sun.light.enabled);
        Assert.Equal(LightShadows.Soft, sun.light.shadows);
    }

    [Fact]
    public void EventsPlayTheirSounds()
    {
        NewMap();
        // Loading a new map must already have played the landing sound.
        Assert.Contains("SoundLandedWood", FX);

        // Switches to joystick mode; the joystick only moves while a touch is present, so one is
        // added before the pointer-down.
        Do("set UIGamePlayMain.DropdownControllingMode.value 1");
        Touch("fingerId=0,position=200,250,phase=Began");
        Do("call RaftJoystick.OnPointerDown 200,250", "frames 10");
        var steps = SoundSystem.Singleton.AudioSource_PlayerMovment;
        Assert.Equal("SoundWalkingWood", steps.clip.name);
        Assert.True(steps.isPlaying);
        // Releases the joystick, clears the touch and puts the player back at the start before the
        // item sounds are checked.
        Do("call RaftJoystick.OnPointerUp 200,250", "call Input.StubTouches.Clear", "call PlayerMovement.setPlayerPosition 0,1.1,0", "frames 2");

        Give(ItemType.Hammer, 1);
        Do("call PlayerSystem.setActiveItem Hammer true");
        Use(1, 60);
        // One hammer use must end the clip list with the item-change, throw and hit sounds, in
        // that order.
        Assert.Equal(new[] { "SoundChangedActiveItem", "ThrowGeneric", "HammerHit" }, FX.Skip(FX.Length - 3));

        Give(ItemType.Axe, 1);
        Do("call PlayerMovement.setRotY -80", "frames 60", "call PlayerSystem.setActiveItem Axe true");
        Use(1, 60);
        Assert.Equal("WoodDestruction", FX.Last());

        Give(ItemType.Torch, 1);
        Do("call PlayerSystem.setActiveItem Torch true");
        Use();
        Assert.Equal("TorchSwitch", FX.Last());

        // Puts the player in the water beside the shark and waits 120 frames; the last clip must
        // be one of the two shark beat sounds.
        Do("call PlayerMovement.setPlayerPosition 6,0.2,-6", "set SharkAI.transform.position 6,-0.4,-6", "frames 120");
        Assert.Contains(FX.Last(), new[] { "SharkBeat1", "SharkBeat2" });
        AssertNoException();
    }

    [Fact]
    public void WaterAndWindVolumesFollowTheCameraHeight()
    {
        NewMap();
        var water = SoundSystem.Singleton.AudioSource_Water;
        var wind = SoundSystem.Singleton.AudioSource_Wind;
        // Volumes are read at the normal start height, then again 5 frames after the player is
        // lifted to 15 units.
        float lowWater = water.volume, lowWind = wind.volume;
        Do("call PlayerMovement.setPlayerPosition 0,15,0", "frames 5");
        Assert.True(water.volume < lowWater - 0.2f);
        Assert.True(wind.volume > lowWind + 0.1f);
    }

    [Fact]
    public void JoystickWalksTurnsAndJumps()
    {
        NewMap();
        // Switches controls to joystick mode from the options menu; Resume brings back the HUD so
        // the joystick object can be active.
        Do("call DefaultButtonHandler[Options].OnClicked", "set UIGamePlayMain.DropdownControllingMode.value 1",
            "call DefaultButtonHandler[Resume].OnClicked", "frames 1");
        Assert.Equal("True", Get("UIGamePlayMain.JoystickSystem.activeSelf"));
        // the joystick moves only while a finger is on the screen
        Do("call RaftJoystick.OnPointerDown 200,250", "frames 10");
        Assert.Equal(Vector3.zero, RaftJoystick.inputDir);
        Touch("fingerId=0,position=200,250,phase=Began");
        Do("call RaftJoystick.OnPointerDown 200,250", "frames 30");
        // 30 frames with the finger down move the player 0.63 forward along z. Height stays at 1.1
        // and x stays at 0.
        Near(new Vector3(0, 1.1f, 0.63f), PlayerPos);
        Do("call RaftJoystick.OnPointerUp 200,250", "frames 5");
        // After release the player stays at 0.63, so movement stops with the pointer.
        Assert.Equal(0.63f, PlayerPos.z, 3);

        // A 60 pixel horizontal drag on the tap detector gives a turn of about 4.545, and the
        // camera's y angle reads 4.5.
        Do("call UIGamePlayMain.OnDragOnTapDetector 900,300;60,0", "frames 30");
        Assert.Equal(4.545f, PlayerMovement.Singleton.getRotX(), 2);
        Assert.Equal(4.5f, Camera.main.transform.eulerAngles.y, 0);

        Do("call Input.StubTouches.Clear", "call UIGamePlayMain.OnJumpBtnDown", "frames 10");
        Assert.True(PlayerPos.y > 1.4f);
        Do("call UIGamePlayMain.OnJumpBtnUp", "frames 60");
        // After the jump button is released, 60 frames bring the player back down to the floor
        // height of 1.1.
        Assert.Equal(1.1f, PlayerPos.y, 3);
        AssertNoException();
    }

    [Fact]
    public void TouchesWalkTurnJumpAndSwimSlower()
    {
        NewMap();
        // touches count only after a pointer-down on the tap detector
        Touch("fingerId=0,position=300,300,phase=Began");
        // This touch is moved 100 pixels up for 30 frames; the player must not move, because no
        // pointer-down came first.
        Do("frames 1", "set Input.StubTouches[0] {fingerId=0,position=300,400,phase=Moved}", "frames 30");
        Near(new Vector3(0, 1.1f, 0), PlayerPos);
        Do("call Input.StubTouches.Clear", "call Input.StubMouseButton 0 true", "call UIGamePlayMain.OnPointerDownSafe");
        Touch("fingerId=0,position=300,300,phase=Began");
        Do("frames 1", "set Input.StubTouches[0] {fingerId=0,position=300,400,phase=Moved}", "frames 30");
        // After the pointer-down the same 100 pixel move carries the player 1.4 forward in 30
        // frames.
        Near(new Vector3(0, 1.1f, 1.4f), PlayerPos);
        Do("set Input.StubTouches[0] {fingerId=0,position=300,400,phase=Ended}", "frames 1");
        // Ending the touch turns the move pad off.
        Assert.False(PlayerMovement.Singleton.movePad.enabled);

        // A second finger on the right side turns the view. The 60 pixel move gives the same 4.545
        // as the joystick drag, and 10 stationary frames add nothing to it.
        Do("set Input.StubTouches[0] {fingerId=1,position=900,300,phase=Began}", "frames 1",
            "set Input.StubTouches[0] {fingerId=1,position=960,300,deltaPosition=60,0,phase=Moved}", "frames 1",
            "set Input.StubTouches[0] {fingerId=1,position=960,300,phase=Stationary}", "frames 10", // held still: no more turning
            "set Input.StubTouches[0] {fingerId=1,position=960,300,phase=Ended}", "frames 1");
        Assert.Equal(4.545f, PlayerMovement.Singleton.getRotX(), 2);

        // A touch beginning near the lower right corner makes the player jump; 5 frames later the
        // height is over 1.3, and 60 more frames let the player land.
        Do("set Input.StubTouches[0] {fingerId=2,position=1180,40,phase=Began}", "frames 1", "call Input.StubTouches.Clear", "frames 5");
        Assert.True(PlayerPos.y > 1.3f);
        Frames(60);

        Do("call PlayerMovement.setPlayerPosition 6,0.2,6", "frames 10");
        Assert.True(PlayerMovement.Singleton.isInWater());
        Vector3 from = PlayerPos;
        Touch("fingerId=3,position=300,300,phase=Began");
        Do("frames 1", "set Input.StubTouches[0] {fingerId=3,position=300,400,phase=Moved}", "frames 60");
        // In the water the same 100 pixel push moves the player only 0.75 in 60 frames, against
        // 1.4 in 30 frames on the raft.
        Assert.Equal(0.75f, Vector3.Distance(from, PlayerPos), 2);
        AssertNoException();
    }

    [Fact]
    public void Buttons3DFollowTheirObjectAndFadeWithDistance()
    {
        NewMap();
        Place(ItemType.Chest, 90);
        var chest = Find<Chest>();
        var button = Find<MyButton3D>("Open");
        float Scale() => button.transform.localScale.x;
        // The Open button is anchored 0.4 above the chest's origin, and its screen position must
        // match that point's projection.
        Vector3 top = chest.transform.position + Vector3.up * 0.4f;
        Near(Camera.main.WorldToScreenPoint(top), button.transform.position);
        float d = Vector3.Distance(Camera.main.transform.position, top);
        // Scale is the canvas scale times (1 - d / 3.5) times 0.8, where d is the camera's
        // distance to the anchor. It falls to 0 when d reaches 3.5.
        Assert.Equal(UIGamePlayMain.Singleton.GetCanvasScalerScreenScale() * (1 - d / 3.5f) * 0.8f, Scale(), 3);
        float near = Scale();

        Do("call PlayerMovement.setPlayerPosition -1.5,1.1,0", "frames 3");
        Assert.True(Scale() > 0 && Scale() < near);
        Near(Camera.main.WorldToScreenPoint(top), button.transform.position);
        Do("call PlayerMovement.setPlayerPosition -4,1.1,0", "frames 3");
        // From x -4 the anchor is too far away, so the scale is 0 and the button itself is
        // disabled, not just invisible.
        Assert.Equal(0f, Scale());
        Assert.False(button.GetComponent<UnityEngine.UI.Button>().enabled);
        AssertNoException();
    }

    /// <summary>
    /// Vectors count as equal within 0.005. The message shows both values when they differ.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 0.005f, expected + " != " + actual);

    static T Find<T>(string label = null) where T : Object => RaftScene.Find<T>(label);
}
