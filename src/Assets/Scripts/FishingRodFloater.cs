/*
 * A fishing float that ResetFloater arms falls from its set velocity under gravity until it
 * reaches y = 0. It then cycles between a random 3 to 10 second wait and a bite of 1.5 to 3
 * seconds, during which it sits at y = -0.1 and hasFish is true. onTakeOut freezes it until the
 * next reset.
 */
using UnityEngine;

public class FishingRodFloater : MonoBehaviour
{
    [HideInInspector]
    public Vector3 velocity;

    bool inWater;
    bool takenOut;
    bool fish;
    float timeToBite;
    float biteLeft;

    public void ResetFloater()
    {
        inWater = false;
        takenOut = false;
        fish = false;
        velocity = Vector3.zero;
        timeToBite = Random.Range(3f, 10f);
    }

    public void onTakeOut()
    {
        takenOut = true;
    }

    public bool hasFish()
    {
        return fish;
    }

    public bool isInWater()
    {
        return inWater;
    }

    void OnDisable()
    {
        // Only a pending bite is cleared; inWater and the timers stay until ResetFloater.
        fish = false;
    }

    void Update()
    {
        if (takenOut)
        {
            return;
        }
        float dt = Time.deltaTime;
        Vector3 p = transform.position;
        if (!inWater)
        {
            velocity += Physics.gravity * dt;
            p += velocity * dt;
            if (p.y <= 0)
            {
                p.y = 0;
                velocity = Vector3.zero;
                inWater = true;
            }
            transform.position = p;
            return;
        }
        if (fish)
        {
            biteLeft -= dt;
            if (biteLeft <= 0)
            {
                fish = false;
                timeToBite = Random.Range(3f, 10f);
            }
        }
        else
        {
            timeToBite -= dt;
            if (timeToBite <= 0)
            {
                fish = true;
                biteLeft = Random.Range(1.5f, 3f);
            }
        }
        p.y = fish ? -0.1f : 0;
        transform.position = p;
    }
}
