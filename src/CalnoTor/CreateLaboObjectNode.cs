/*
 * A UI list node that exposes its RectTransform and EventTrigger, so callers can position it and
 * attach handlers. It also offers write-only setters for the main sprite and the background tint.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace TelvaBex.CalnoTor
{
    public class CreateLaboObjectNode : MonoBehaviour
    {
        [SerializeField]
        private RectTransform rectTransform;
        [SerializeField]
        private EventTrigger eventTrigger;

        [SerializeField]
        private Image main;
        [SerializeField]
        private Image back;

        public RectTransform RectTransform => rectTransform;
        public EventTrigger EventTrigger => eventTrigger;
        /// <summary>
        /// Both setters write straight to the serialized Image references, so those references must
        /// be assigned.
        /// </summary>
        public Sprite MainSprite { set => main.sprite = value; }
        public Color BackColor { set => back.color = value; }
    }
}
