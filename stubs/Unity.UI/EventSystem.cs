// Stand-in for Unity's UI package (UnityEngine.EventSystems): EventSystem with UI raycasts, event data, RaycastResult, EventTrigger. Not Unity's code; written from what the game calls.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        static EventSystem s_Current;

        public static EventSystem current
        {
            get
            {
                // Creates an EventSystem when none exists, unlike Unity, where current is null
                // then.
                if (s_Current == null) s_Current = new GameObject("EventSystem").AddComponent<EventSystem>();
                return s_Current;
            }
        }

        void Awake() { if (enabled) s_Current = this; }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var hits = new List<(List<int> key, GameObject go)>();
            foreach (var g in Object.FindObjectsOfType<Graphic>())
            {
                if (!g.enabled || !g.raycastTarget || !g.gameObject.activeInHierarchy) continue;
                var rt = g.rectTransform;
                if (rt == null || !RectTransformUtility.RectangleContainsScreenPoint(rt, eventData.position) || !GroupsBlock(g.transform)) continue;
                var key = new List<int>();
                for (var t = g.transform; t != null; t = t.parent) key.Insert(0, t.parent == null ? t.gameObject.GetInstanceID() : t.GetSiblingIndex());
                hits.Add((key, g.gameObject));
            }
            // Sorted only by hierarchy order, later siblings and deeper children first; cameras,
            // canvas sort order and raycasters play no part, unlike Unity.
            hits.Sort((a, b) => Compare(b.key, a.key));
            foreach (var h in hits) raycastResults.Add(new RaycastResult { gameObject = h.go });
        }

        static bool GroupsBlock(Transform t)
        {
            for (; t != null; t = t.parent)
                foreach (var cg in t.GetComponents<CanvasGroup>())
                    if (cg.enabled && !cg.blocksRaycasts) return false;
            return true;
        }

        static int Compare(List<int> a, List<int> b)
        {
            for (int i = 0; i < a.Count && i < b.Count; i++)
                if (a[i] != b[i]) return a[i].CompareTo(b[i]);
            return a.Count.CompareTo(b.Count);
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position, delta;
        public Camera pressEventCamera;
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class EventTrigger : MonoBehaviour { }
}
