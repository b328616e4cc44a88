/*
 * Places a UI button at the screen projection of a world point and shrinks it with camera
 * distance, hiding it when the point is behind the camera or more than 3.5 units away. Clicks are
 * forwarded to an owner object through SendMessage, so SetOwner must be called before the first
 * click.
 */
using UnityEngine;
using UnityEngine.UI;

public class MyButton3D : MonoBehaviour
{
    private Button b;
    private Vector3 p;
    private GameObject owner;
    public bool bIsHintOnly = false;

    float fadeStartDist = 3f;
    float fadeEndDist = 3.5f;

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        // Caches the Button. SetButton3DText fetches the Button itself in case it runs before
        // Start.
        b = GetComponent<Button>();
    }

    public void SetButton3DPos(Vector3 v)
    {
        p = v;
    }

    public void MyOnClick()
    {
        owner.SendMessage("OnClicked3DText");
    }

    public void SetOwner(GameObject go)
    {
        owner = go;
    }

    public void SetButton3DText(string s)
    {
        if (b == null)
        {
            b = GetComponent<Button>();
        }
        // The label is the Text on the button's first child.
        b.transform.GetChild(0).gameObject.GetComponent<Text>().text = s;
    }

    void Update()
    {
        // A z value below 0.01 means the point is at or behind the camera.
        Vector3 v = Camera.main.WorldToScreenPoint(p);
        float d = Vector3.Distance(Camera.main.transform.position, p);
        if (v.z < 0.01f || d > fadeEndDist)
        {
            b.transform.localScale = Vector3.zero;
            b.enabled = false;
        }
        else
        {
            b.enabled = true;
            // Scale falls linearly from full size at distance 0 to zero at 3.5 units. For example,
            // at 1.75 units part is 0.5, which is then multiplied by the canvas scale and 0.8.
            float part = 1 - (d / fadeEndDist);
            b.transform.localScale = Vector3.one * UIGamePlayMain.Singleton.GetCanvasScalerScreenScale() * part * 0.8f;
            b.transform.position = v;
        }
    }
}
