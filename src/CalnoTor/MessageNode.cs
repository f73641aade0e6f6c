/*
 * Keeps a UI node on the screen position of a world point and shows one of two messages that fade
 * after a delay. CreateMessageText picks the message, restores opacity and restarts the timer.
 * Update counts up and, once fadeTime passes, starts one linear fade of the canvas group to zero.
 */
using UnityEngine;
using DG.Tweening;

namespace TelvaBex.CalnoTor
{
    public class MessageNode : MonoBehaviour
    {
        [SerializeField] private GameObject[] massageObject;

        [SerializeField] private CanvasGroup canvasGroup;

        [SerializeField] private float fadeSpeed = 1f;
        [SerializeField] private float fadeTime = 1f;

        private bool isMessage;

        private float timer;

        private Vector3 displayPoint = Vector3.zero;

        private Sequence seq;

        public Vector3 DisplayPoint
        {
            set
            {
                displayPoint = value;
            }
        }

        private void Update()
        {
            // 3D空間の座標からスクリーン位置に変換する
            transform.position = Camera.main.WorldToScreenPoint(displayPoint);

            if (!isMessage) return;

            timer += Time.deltaTime;

            if (timer > fadeTime)
            {
                // Cleared here so the fade starts once per message.
                isMessage = false;

                // フェードアニメーション
                seq = DOTween.Sequence();
                seq.SetEase(Ease.Linear);
                // fadeSpeed is the fade's duration in seconds.
                seq.Append(DOTween.To(() => canvasGroup.alpha, num => canvasGroup.alpha = num, 0, fadeSpeed));
                seq.OnComplete(() => 
                {
                    AnimationComplete(seq);
                });
            }
        }

        private void AnimationComplete(Sequence sequence)
        {
            sequence.Complete();
        }

        public void CreateMessageText(int index)
        {
            isMessage = true;
            timer = 0f;

            // A fade still running is killed, so the new message starts from full opacity.
            seq.Kill();

            canvasGroup.alpha = 1f;

            bool isFirstMessage = index == 0;

            // Index 0 shows the first object; any other index, such as 2, shows the second.
            massageObject[0].SetActive(isFirstMessage);
            massageObject[1].SetActive(!isFirstMessage);
        }
    }
}
