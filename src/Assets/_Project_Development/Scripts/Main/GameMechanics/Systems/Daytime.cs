/*
 * Blends the water material's horizon colour between night and midday colours each frame, using
 * the same hour ramp as DayNightCycle. The hour is read from TimeOfDayManager.timeline, and
 * nothing is done while the water object is inactive.
 */
using AC.TimeOfDaySystemFree;
using UnityEngine;


//simple plugin to sun tod
public class Daytime : MonoBehaviour
{
    public GameObject WaterMat;
    
    public TimeOfDayManager timeofdaymanager;
    
    public Color NightWaterCol;
    public Color MidDayWaterCol;

    private void Update()
    {
        // Returns before any colour work while the water object is inactive.
        if (!WaterMat.active)
        {
            return;
        }
        
        Vector3 daytimeCol = new Vector3(255.0f * MidDayWaterCol.r, 255.0f * MidDayWaterCol.g, 255.0f * MidDayWaterCol.b);
        Vector3 nightCol = new Vector3(255.0f * NightWaterCol.r, 255.0f * NightWaterCol.g, 255.0f * NightWaterCol.b);
        
        Vector3 finalCol;

        float l;

        // The thresholds below treat timeline as an hour on a 24-hour scale.
        float daytime = timeofdaymanager.timeline;
        // 0 before 5, ramps to 1 by 8, stays 1 until 18, ramps down to 0 by 20. For example, hour
        // 7 gives 2/3.
        if (daytime < 12)
        {
            if (daytime < 5)
            {
                l = 0;
            }
            else if (daytime > 8)
            {
                l = 1;
            }
            else
            {
                l = (daytime - 5) / 3f;
            }
        }
        else
        {
            if (daytime < 18)
            {
                l = 1;
            }
            else if (daytime > 20)
            {
                l = 0;
            }
            else
            {
                l = (20f - daytime) / 2f;
            }
        }
        
        finalCol = Vector3.Lerp(nightCol, daytimeCol, l);
        // Alpha is always written as 0.
        WaterMat.GetComponent<MeshRenderer>().material.SetColor("_horizonColor", new Vector4(finalCol.x/255f, finalCol.y/255f, finalCol.z/255f, 0));
    }
}
