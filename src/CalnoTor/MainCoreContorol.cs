/*
 * Tracks a base's hit points, shows them in a TextMeshPro label and reacts to enemies that touch
 * it. Start loads the stage's starting HP and subscribes to the game control's transparency event.
 * OnTriggerEnter2D passes each qualifying enemy's stored damage to Damage, which plays a
 * flash-and-shake tween, lowers HP and hides the base at zero.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace TelvaBex.CalnoTor
{
    public class MainCoreContorol : MonoBehaviour
    {
        /// <summary>
        /// Tuning for the hit feedback: the label's two colours, the colour tween length, and the
        /// duration and strength of both shakes.
        /// </summary>
        [System.Serializable]
        public class HpAnimationData
        {
            public Color fromHpColor = Color.black;
            public Color toHpColor = Color.white;

            public float hpAnimetionTime = 0.1f;
            public float hpShakeAnimationTime = 0.5f;
            public float baseShakeAnimationTime = 0.25f;

            public Vector3 hpShakeLength = new Vector3(0.3f, 0.3f, 0.0f);
            public Vector3 baseShakeLength = new Vector3(0.1f, 0.1f, 0.0f);
        }

        [SerializeField] private GameControl gameControl;
        [SerializeField] private EffectControl effectControl;

        [SerializeField] private TextMeshPro hpTextMesh;
        [SerializeField] private SpriteRenderer[] spriteRenderers;

        [SerializeField] private HpAnimationData hpAnimationData;

        [SerializeField] private Color baseColor = Color.white;

        private int hp = 0;

        private Vector3 hpTextPos = Vector3.zero;

        private Sequence damageSequence;

        public int Hp
        {
            get
            {
                return hp;
            }

            set
            {
                hp = value;
                // Every assignment refreshes the label at once, including the clamp to zero in
                // Damage.
                hpTextMesh.text = string.Format("{0}", Hp);
            }
        }

        private void Start()
        {
            Hp = SingletonMonoBehaviour<GameData>.Instance.StageExcelData.stageBaseHp;
            hpTextPos = hpTextMesh.transform.localPosition;
            // Paired with the removal in OnDestroy, whose null check covers a control that is
            // already gone.
            gameControl.TransparentAction += SpriteTransparent;
        }

        private void OnDestroy()
        {
            if (gameControl != null) gameControl.TransparentAction -= SpriteTransparent;
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            string tag = collision.gameObject.tag;
            // Plain enemies always hit; through-enemies deal damage only when this object carries
            // the main-base tag.
            if (tag == Const.TagEnemy || (tag == Const.TagThroughEnemy && gameObject.tag == Const.TagMainBase))
            {
                int damage = collision.gameObject.GetComponent<Enemy>().DamageStorage;
                Damage(damage);
            }
        }

        private void Damage(int damage)
        {
            // Hpテキストのアニメーション
            damageSequence = DOTween.Sequence();
            // Each hit's sequence completes itself, not a newer one left in the shared field.
            Sequence sequence = damageSequence;

            damageSequence.Append(DOTween.To
                (
                    () => hpTextMesh.color,
                    color => hpTextMesh.color = color,
                    hpAnimationData.fromHpColor,
                    hpAnimationData.hpAnimetionTime
                ));

            damageSequence.Append(DOTween.To
                (
                    () => hpTextMesh.color,
                    color => hpTextMesh.color = color,
                    hpAnimationData.toHpColor,
                    hpAnimationData.hpAnimetionTime
                ));

            // Join aligns with the start of the last appended tween, so both shakes begin with the
            // second colour tween; with the defaults the sequence lasts 0.1 + 0.5 = 0.6 seconds.
            damageSequence.Join(hpTextMesh.transform.DOShakePosition
                (hpAnimationData.hpShakeAnimationTime,
                hpAnimationData.hpShakeLength));

            damageSequence.Join(transform.DOShakePosition
                (hpAnimationData.baseShakeAnimationTime,
                hpAnimationData.baseShakeLength));

            damageSequence.OnComplete(() =>
            {
                sequence.Complete();
                // Puts the label back at the position recorded in Start once the sequence ends.
                hpTextMesh.transform.localPosition = hpTextPos;
            });

            Hp -= damage;

            // Keeps the label from showing a negative value: HP 3 hit for 5 becomes -2, then 0.
            if (Hp < 0) Hp = 0;

            if (Hp <= 0)
            {
                // The effect is placed at the base, tinted with baseColor and sized by its x
                // scale; the deactivated object then receives no further trigger callbacks.
                effectControl.PlayParticle(EffectControl.EffectType.EnemtDestroyEffect, transform.position,
                    Quaternion.identity, baseColor, transform.localScale.x);
                gameObject.SetActive(false);
            }
        }

        private void SpriteTransparent(float time)
        {
            // Alpha lost per second by the other sprites, so they reach zero with the first: a
            // time of 2 gives 0.5 per second.
            float alphaRate = 1 / time;

            Sequence seq = DOTween.Sequence();
            seq.Append(DOTween.ToAlpha(() => spriteRenderers[0].color, num => spriteRenderers[0].color = num, 0, time));
            // Each update lowers every sprite after the first by this frame's share of alphaRate,
            // while the first is tweened directly.
            seq.OnUpdate(() =>
            {
                for (int i = 1; i < spriteRenderers.Length; i++)
                {
                    Color color = spriteRenderers[i].color;
                    color.a -= alphaRate * Time.deltaTime;
                    spriteRenderers[i].color = color;
                }
            });
            seq.OnComplete(() => { seq.Complete(); });
        }
    }
}
