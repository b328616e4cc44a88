// Stand-in for the Asset Store plugin "Time Of Day System Free" (AC.TimeOfDaySystemFree): only the clock. Not the plugin's code; written from what the game calls.
using UnityEngine;

namespace AC.TimeOfDaySystemFree
{
    public class TimeOfDayManager : MonoBehaviour
    {
        public float timeline = 9f;
        public float dayInSeconds = 900f;

        void Update()
        {
            timeline = (timeline + Time.deltaTime * 24f / dayInSeconds) % 24f;
        }
    }
}
