/*
 * Turns pointer presses and drags on a UI joystick into a direction vector on the x/z plane and
 * moves the knob image to match. Pointer down is handled like a drag and pointer up resets both
 * the direction and the knob. The direction is kept in a static field that other code can read
 * without a reference to the component.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RaftJoystick : MonoBehaviour {
    /// <summary>
    /// x and z hold the stick direction with magnitude at most 1; y always stays 0.
    /// </summary>
    public static Vector3 inputDir = Vector3.zero;

    public Image imgBg;
    public RawImage joystickImg;

    public static RaftJoystick Singleton;

    void Awake()
    {
        Singleton = this;
    }

    void Start () {
        inputDir = Vector3.zero;
    }

    void Update () {

    }

    public virtual void OnBeginDrag(PointerEventData ped) {}

    /// <summary>
    /// Example: a 200x200 background with the pointer at local (150, 0) gives pos.x 0.75, so
    /// inputDir is (0.75, 0, 0) and the knob sits at x 75. At local (300, 0) the ratio 1.5 is
    /// normalized to 1 and the knob stops at the edge, x 100.
    /// </summary>
    public void OnDrag(BaseEventData basePed) {

        PointerEventData ped = basePed as PointerEventData;
        Vector2 pos = Vector2.zero;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(imgBg.rectTransform, ped.position,
            ped.pressEventCamera, out pos)) {
            // Dividing by the full width and height makes an offset of half the size equal 0.5,
            // before clamping.
            pos.x = (pos.x / imgBg.rectTransform.sizeDelta.x);
            pos.y = (pos.y / imgBg.rectTransform.sizeDelta.y);
            float x = pos.x;
            float y = pos.y;
            inputDir = new Vector3(x, 0, y);
            inputDir = inputDir.magnitude > 1 ? inputDir.normalized : inputDir;
            joystickImg.rectTransform.anchoredPosition = new Vector3(
                inputDir.x * (imgBg.rectTransform.sizeDelta.x / 2),
                inputDir.z * (imgBg.rectTransform.sizeDelta.y / 2));
        }
    }

    public void ResetJoystick()
    {
        inputDir = Vector3.zero;
        joystickImg.rectTransform.anchoredPosition = Vector3.zero;
    }

    /// <summary>
    /// Treating a press as a drag makes the stick respond at once, before any movement.
    /// </summary>
    public virtual void OnPointerDown(BaseEventData ped) {
        OnDrag(ped);
    }

    public virtual void OnPointerUp(BaseEventData ped) {
        ResetJoystick();
    }

    public virtual void OnEndDrag(PointerEventData ped) {

    }
}
