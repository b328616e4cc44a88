/*
 * On click, passes itself to UIGamePlayMain.OnButtonAction, which can then read Id, DataStr,
 * BtnType and Txt.
 */
using UnityEngine;
using UnityEngine.UI;

public class DefaultButtonHandler : MonoBehaviour
{
    public int Id;
    public string DataStr;

    public ButtonType BtnType;

    public Text Txt;

    public void OnClicked()
    {
        UIGamePlayMain.Singleton.OnButtonAction(this);
    }
}
