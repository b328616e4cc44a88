/*
 * Asks the shared image streamer to load this image only when shown and no texture is set yet.
 */
using UnityEngine;
using UnityEngine.UI;

public class StreamableImage : MonoBehaviour {
    public string Name;
    public string Link;

    public RawImage img;
    public ItemImg streamer;

    public void OnShow()
    {
        if (img.texture == null)
        {
            StartCoroutine(CoreGameplay.Singleton.imageStreamer.RequestVisibleItemImg(this));
        }
    }
}
