/*
 * Turns the object it sits on around the origin in fixed steps to play the sun across a day. It
 * derives the hour of day and a day counter from the total angle turned. Each frame it blends the
 * water material's horizon colour between night and midday colours by that hour. It also switches
 * the light off for the part of the turn that counts as night.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class DayNightCycle : MonoBehaviour
{
    public Light light;
    public GameObject WaterMat;
    
    public Color NightWaterCol;
    public Color MidDayWaterCol;
    
    /// <summary>
    /// Rotation axis on the diagonal of the XZ plane, about unit length.
    /// </summary>
    Vector3 ax = new Vector3(0.707f, 0, 0.707f);

    private float timeAccum;
    private float sunSpeed = 10f;
    private float sunTime;
    private float allTime;

    private float degDelta = 1f;
    /// <summary>
    /// Starts at 180 degrees, which maps to hour 12 below.
    /// </summary>
    private float allRot = 180f;

    private float intervalSunUpdate = 1f;

    private float curHour;
    private int totalDaysPassed;

    public int GetDaysPassed()
    {
        return totalDaysPassed;
    }
    
    public float GetCurHour()
    {
        return curHour;
    }

    // Use this for initialization
    void Start()
    {
    }

    private void Update()
    {
        // At most one step per frame, and only after more than one second has built up. The
        // leftover time is kept. With sunSpeed 10 each step adds 10 degrees, so one full
        // 360-degree day takes about 36 seconds.
        if (sunTime > intervalSunUpdate)
        {
            float deltaRotation = intervalSunUpdate * sunSpeed;

            allRot += deltaRotation;

            this.transform.RotateAround(Vector3.zero, ax, deltaRotation);
            this.transform.LookAt(Vector3.zero);
            
            sunTime -= intervalSunUpdate;
        }

        float dt = Time.deltaTime;
        allTime += dt;
        sunTime += dt;

        // Wraps the angle back and counts one day per full turn.
        if (allRot > 360f)
        {
            allRot -= 360;
            totalDaysPassed++;
        }

        // For example, allRot 270 gives 0.75 of a turn, which is hour 18.
        float percentOfTimePassed = (allRot / 360.0f);
        curHour = percentOfTimePassed * 24f;

        float daytime = GetCurHour();
        
        // Colours are scaled to 0–255 and divided back by 255 when set, which comes to the same as
        // blending the 0–1 values.
        Vector3 daytimeCol = new Vector3(255.0f * MidDayWaterCol.r, 255.0f * MidDayWaterCol.g, 255.0f * MidDayWaterCol.b);
        Vector3 nightCol = new Vector3(255.0f * NightWaterCol.r, 255.0f * NightWaterCol.g, 255.0f * NightWaterCol.b);
        
        Vector3 finalCol;

        float l;

        // Blend factor: 0 before hour 5, rising linearly to 1 at hour 8, 1 until 18, then falling
        // to 0 at hour 20. For example, hour 6.5 gives 0.5 and hour 19 gives 0.5.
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
        WaterMat.GetComponent<MeshRenderer>().material.SetColor("_horizonColor", new Vector4(finalCol.x/255f, finalCol.y/255f, finalCol.z/255f, 0));
        Debug.Log(allRot+ " + "+GetCurHour() + " f "+l);
        // The light is off above 280 or below 70 degrees, roughly hours 18.7 to 4.7, and on with
        // soft shadows otherwise.
        if (allRot > 280 || allRot < 70)
        {
            this.light.shadows = LightShadows.None;
            this.light.enabled = false;
        }
        else
        {
            this.light.shadows = LightShadows.Soft;
            
            this.light.enabled = true;
        }
    }
}
