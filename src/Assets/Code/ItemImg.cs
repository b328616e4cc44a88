/*
 * A coroutine, run through StartCoroutine, fetches the image at a StreamableImage's Link with WWW
 * and sets it as that image's texture, or logs the error.
 */
using System.Collections;
using UnityEngine;

public class ItemImg : MonoBehaviour
{
    public IEnumerator RequestVisibleItemImg(StreamableImage si)
    {
        WWW www = new WWW(si.Link);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            si.img.texture = www.texture;
        }
        else
        {
            Debug.Log("Could not load the image " + si.Name + ": " + www.error);
        }
    }
}
