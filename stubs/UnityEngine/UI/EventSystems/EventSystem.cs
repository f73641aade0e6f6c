// Stand-in for UnityEngine.EventSystems.EventSystem (Unity UI): `current` is the first enabled
// event system, and RaycastAll finds the UI graphics under a screen point. The overlay canvas is
// laid out in screen pixels: a graphic covers its RectTransform's world position
// ± sizeDelta / 2 (scaled by lossyScale). Rotation is not taken into account.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> enabledSystems = new List<EventSystem>();

        public static EventSystem current
        {
            get { return enabledSystems.Count > 0 ? enabledSystems[0] : null; }
        }

        // Fills raycastResults with the active, enabled raycast-target graphics holding the point,
        // topmost (last in hierarchy order) first.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            Vector2 point = eventData.position;
            var hits = new List<RaycastResult>();
            foreach (var graphic in Engine.Live<UI.Graphic>())
            {
                if (graphic.enabled && graphic.raycastTarget && Contains(graphic, point))
                {
                    hits.Add(new RaycastResult { gameObject = graphic.gameObject });
                }
            }
            hits.Reverse();
            raycastResults.AddRange(hits);
        }

        private static bool Contains(UI.Graphic graphic, Vector2 point)
        {
            // World text (TextMeshPro) is not on the canvas, and a graphic without a RectTransform has no rectangle.
            var rect = graphic.transform as RectTransform;
            if (graphic is TMPro.TextMeshPro || rect == null)
            {
                return false;
            }
            Vector3 centre = rect.position;
            Vector3 scale = rect.lossyScale;
            float halfWidth = Math.Abs(rect.sizeDelta.x * scale.x) / 2f;
            float halfHeight = Math.Abs(rect.sizeDelta.y * scale.y) / 2f;
            return Math.Abs(point.x - centre.x) <= halfWidth && Math.Abs(point.y - centre.y) <= halfHeight;
        }

        private void OnEnable()
        {
            if (!enabledSystems.Contains(this))
            {
                enabledSystems.Add(this);
            }
        }

        private void OnDisable()
        {
            enabledSystems.Remove(this);
        }

        private void OnDestroy()
        {
            enabledSystems.Remove(this);
        }

        // Host handle (called by Engine.Reset): no event system is current.
        internal static void ResetState()
        {
            enabledSystems.Clear();
        }
    }
}
