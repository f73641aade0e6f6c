/*
 * Runs a pooled enemy that takes damage from tagged colliders, shows its HP with a flash and shake
 * tween, spawns resource pickups per point of damage, and returns itself to the pool with a
 * destroy effect at zero HP or when it leaves the play area. Setup happens in order: OnCreate
 * caches collaborators once, CreateEnemyDirectionPoint builds the off-screen marker that
 * non-preview enemies rely on, and OnAwake and EnemyInitialSetting prepare each spawn. Every
 * frame, Update toggles the collider, pauses non-preview enemies outside Game state, tints and
 * spins the child sprites, ends any slow effect and then calls the MoveUpdate hook for subclasses.
 */
using UnityEngine;
using DG.Tweening;

namespace TelvaBex
{
	namespace CalnoTor
	{
		public class Enemy : MonoBehaviour
		{
			[SerializeField]
			private ObjectPool.PoolObjectType objectType = ObjectPool.PoolObjectType.NormalEnemy;

			[SerializeField]
			private Color mainColor = Color.white;

			/// <summary>
			/// DestroyRange plus the generator's GenerationLength gives the half-width of the
			/// square the enemy must stay inside.
			/// </summary>
			protected readonly static float DestroyRange = 10.0f;
			/// <summary>
			/// Divides maxSpeed when a delay bullet hits, so a max speed of 4 becomes 2.
			/// </summary>
			protected readonly static float SlowSpeedRate = 2.0f;
			[SerializeField]
			private Vector3 roteteSpeed = Vector3.zero;

			[SerializeField]
			private Color spriteDefaultColor = Color.white;

			[SerializeField]
			private Color spriteEndColor = Color.white;

			[SerializeField]
			private float changeColorLength = 5.0f;

			[SerializeField]
			private TMPro.TextMeshPro hpTextMesh = default;

			[SerializeField]
			private Color fromHpColor = Color.black;

			[SerializeField]
			private Color toHpColor = Color.white;

			[SerializeField]
			private float hpAnimationTime = 0.1f;

			[SerializeField]
			private Vector3 hpShakeAnimationLength = new Vector3(0.3f, 0.3f, 0.0f);

			[SerializeField]
			private float hpShakeAnimationTime = 0.5f;

			[SerializeField]
			private RenderCheck renderCheck = default;

			[SerializeField]
			private SpriteRenderer[] mainSprites = default;

			private int maxHp = 0;

			private int hp = 0;

			private float maxSpeed = 0.0f;

			private float speed = 0.0f;

			private Vector3 moveVec = Vector3.zero;

			/// <summary>
			/// addResouceRate is the number of pickups spawned per point of damage, derived from
			/// addResouce and the starting HP.
			/// </summary>
			private int addResouce = 10;
			private int addResouceRate = 0;
			private EffectControl effectControl = null;

			private GameControl gameControl = null;

			private ObjectPool objectPool = null;

			private bool alive = false;

			/// <summary>
			/// Resting local position of the HP text, captured in Start and restored after each
			/// shake.
			/// </summary>
			private Vector3 hpTextPos = Vector3.zero;

			/// <summary>
			/// Holds the HP from before the latest hit. A killing blow uses it to pay out resources
			/// for the HP that was actually left.
			/// </summary>
			private int damageStorage = 0;
			private bool damageAnimation = false;

			private ResourceControl resourceControl = null;

			private ObjectGenerator objectGenerator = null;

			private bool isDelay = false;
			private float delayTime = 0.0f;
			private float delayTimer = 0.0f;

			private bool previewRunning = false;

			private Sequence damageSequence = null;

			/// <summary>
			/// isPoint marks that startPosition has been recorded. That is the first position
			/// inside the tint radius, and the colour blend is measured from it.
			/// </summary>
			private bool isPoint = false;

			private CircleCollider2D circleCollider2D = null;

			private ScreenEnemyDirection screenEnemyDirection = null;

			private Vector3 startPosition = Vector3.zero;

			private Vector3 hitObjectPoint = Vector3.zero;

			public int MaxHp
			{
				get
				{
					return maxHp;
				}
			}

			public int Hp
			{
				get
				{
					return hp;
				}
				set
				{
					hp = value;
				}
			}

			public int DamageStorage
			{
				get
				{
					return damageStorage;
				}
				set
				{
					damageStorage = value;
				}
			}

			public bool Alive
			{
				get { return alive; }
				set { alive = value; }
			}

			protected bool IsDelay
			{
				get
				{
					return isDelay;
				}
				set
				{
					isDelay = value;
				}
			}

			protected float DelayTime
			{
				get
				{
					return delayTime;
				}
				set
				{
					delayTime = value;
				}
			}

			protected float DelayTimer
			{
				get
				{
					return delayTimer;
				}
				set { delayTimer = value; }
			}

			protected Color MainColor
			{
				get
				{
					return mainColor;
				}
			}

			protected int AddResouce
			{
				get
				{
					return addResouce;
				}
			}

			protected float MaxSpeed
			{
				get { return maxSpeed; }
			}

			protected float Speed
			{
				get
				{
					return speed;
				}
				set
				{
					speed = value;
				}
			}

			protected Vector3 MoveVec
			{
				get
				{
					return moveVec;
				}
			}

			protected EffectControl EffectControl
			{
				get { return effectControl; }
			}

			protected GameControl GameControl
			{
				get { return gameControl; }
			}

			protected ObjectPool ObjectPool
			{
				get { return objectPool; }
			}

			protected TMPro.TextMeshPro HPTextMesh
			{
				get
				{
					return hpTextMesh;
				}
			}

			protected Vector3 HitObjectPoint
			{
				set { hitObjectPoint = value; }
			}

			void Start()
			{
				hpTextPos = hpTextMesh.transform.localPosition;
			}

			public void EnemyInitialSetting(Vector3 mVec, int enemyHp, float enemySpeed, int enemyResouse, bool isPreview = false)
			{
				moveVec = mVec;
				maxHp = enemyHp;
				hp = enemyHp;
				speed = enemySpeed;
				maxSpeed = enemySpeed;
				addResouce = enemyResouse;
				damageStorage = enemyHp;
				previewRunning = isPreview;

				// Only the first sprite takes mainColor. The remaining sprites are reset in
				// OnAwake and tinted in ColorUpdateAnimation.
				mainSprites[0].color = mainColor;
				hpTextMesh.text = hp.ToString();

				// Integer division, so enemyHp must be non-zero. For example, a resource of 10 and
				// HP of 3 gives 3, while a resource of 5 and HP of 10 gives 0, which the next line
				// raises to 1.
				int addRate = addResouce / hp;

				addResouceRate = addRate <= 1 ? 1 : addRate;

				if (!previewRunning)
				{
					screenEnemyDirection.PositionReset(transform);
					screenEnemyDirection.gameObject.SetActive(true);
				}

				InitialSetting();
			}

			protected virtual void InitialSetting()
			{

			}

			public void OnCreate(ObjectPool pool, GameControl control, ResourceControl resource, EffectControl eControl, ObjectGenerator oGenerator)
			{
				objectPool = pool;
				gameControl = control;
				resourceControl = resource;
				effectControl = eControl;
				objectGenerator = oGenerator;
				circleCollider2D = gameObject.GetComponent<CircleCollider2D>();
				// The collider stays off until Update sees the enemy rendered by the main camera,
				// so off-screen enemies cannot be hit.
				circleCollider2D.enabled = false;

				if (gameControl != null)
					gameControl.TransparentAction += SpriteTransparent;
			}

			/// <summary>
			/// 画面外の敵をお知らせするオブジェクトを作る(Horo限定)
			/// </summary>
			public void CreateEnemyDirectionPoint(GameObject createPrefab, Transform parent)
			{
				if (createPrefab == null)
				{
					return;
				}

				GameObject createObject = Instantiate(createPrefab, parent);
				screenEnemyDirection = createObject.GetComponent<ScreenEnemyDirection>();
				screenEnemyDirection.CreateEnemyDirectionObject(this.transform);
			}

			private void OnDestroy()
			{
				if (gameControl != null)
					gameControl.TransparentAction -= SpriteTransparent;
			}

			public void OnAwake()
			{
				alive = true;
				gameObject.SetActive(true);
				isPoint = false;

				// Index 0 is skipped because it holds the mainColor sprite.
				for (int i = 1; i < mainSprites.Length; i++)
				{
					mainSprites[i].color = spriteDefaultColor;
				}
			}

			public void OnSleep()
			{
				if (!previewRunning)
				{
					screenEnemyDirection.gameObject.SetActive(false);
				}

				gameObject.SetActive(false);
			}

			private void Update()
			{
				if (circleCollider2D.enabled != renderCheck.IsMainCameraRender)
				{
					circleCollider2D.enabled = renderCheck.IsMainCameraRender;
				}

				if (!previewRunning)
				{
					if (gameControl.GameStates != GameControl.GameState.Game)
					{
						return;
					}

					screenEnemyDirection.gameObject.SetActive(!renderCheck.IsMainCameraRender);

					screenEnemyDirection.EnemyDirectionUpdate();

					// For example, a GenerationLength of 5 destroys the enemy once x or y goes
					// beyond plus or minus 15.
					float checkRange = DestroyRange + objectGenerator.GenerationLength;

					if (transform.position.x > checkRange ||
						transform.position.x < -checkRange ||
						transform.position.y > checkRange ||
						transform.position.y < -checkRange)
					{
						DestroyEnemy();
					}

					// Tinting starts once the distance from the origin drops below the current
					// stage's camera zoom size plus changeColorLength.
					float range = SingletonMonoBehaviour<GameData>.Instance.StageExcelData.stageDatas[gameControl.GameLevel].cameraZoomSize;

					if (transform.position.magnitude < range + changeColorLength)
					{
						if (!isPoint)
						{
							isPoint = true;
							startPosition = this.transform.position;
						}

						ColorUpdateAnimation();
					}
				}

				// Odd-indexed sprites spin by roteteSpeed and even-indexed ones by its negative.
				// The rotation is applied per frame and is not scaled by deltaTime.
				for (int i = 1; i < mainSprites.Length; i++)
				{
					int polarity = 0;

					if (i % 2 == 0)
					{
						polarity = -1;
					}
					else
					{
						polarity = 1;
					}

					mainSprites[i].gameObject.transform.Rotate(roteteSpeed * polarity);
				}

				if (isDelay)
				{
					delayTimer += Time.deltaTime;

					// When the slow period ends, full speed is restored.
					if (delayTimer > delayTime)
					{
						speed = maxSpeed;
						isDelay = false;
					}
				}

				MoveUpdate();
			}

			protected virtual void MoveUpdate()
			{

			}

			protected virtual void OnTriggerEnter2D(Collider2D collision)
			{
				string tagName = collision.gameObject.tag;

				// The hitter's position is stored before damage is applied so the hit particle in
				// Damage can face it.
				hitObjectPoint = collision.gameObject.transform.position;

				if (tagName == Const.TagMainBase)
				{
					// Touching the main base deals the enemy's entire HP, which always destroys
					// it.
					Damage(hp);
				}
				else if (tagName == Const.TagBase)
				{
					BaseObjectControl baseObjectControl = collision.gameObject.GetComponent<BaseObjectControl>();

					Damage(baseObjectControl.DamageStorage);
				}
				else if (tagName == Const.TagBullet)
				{
					int damage = collision.gameObject.GetComponent<Bullet>().AttackPower;

					Damage(damage);
				}
				else if (tagName == Const.TagBaseEffect)
				{
					int damage = collision.gameObject.GetComponent<CreateBaseAnimation>().Damage;

					Damage(damage);
				}
				else if (tagName == Const.TagDelayBullet)
				{
					int damage = collision.gameObject.GetComponent<Bullet>().AttackPower;

					delayTime = collision.gameObject.GetComponent<DelayBullet>().DelayTime;
					delayTimer = 0.0f;
					// The timer restarts, so a second delay hit extends the slow rather than
					// stacking the speed reduction.
					speed = maxSpeed / SlowSpeedRate;

					Damage(damage);

					isDelay = true;
				}
			}

			public void ContinueDamage()
			{
				// Removes the enemy directly without spawning resources or playing a sound.
				DestroyEnemy();
			}

			protected virtual void Damage(int damage)
			{
				if (!alive)
				{
					// 生きてなかったら
					return;
				}

				// Only one flash and shake sequence runs at a time. Hits that land during it still
				// update the HP but do not restart the animation.
				if (!damageAnimation)
				{
					damageAnimation = true;
					damageSequence = DOTween.Sequence();

					damageSequence.Append(
						DOTween.To(
							() => hpTextMesh.color,
							num => hpTextMesh.color = num,
							fromHpColor,
							hpAnimationTime));

					damageSequence.Append(
						DOTween.To(
							() => hpTextMesh.color,
							num => hpTextMesh.color = num,
							toHpColor,
							hpAnimationTime));

					// Join runs the shake alongside the second colour tween instead of after it.
					damageSequence.Join(
						hpTextMesh.transform.DOShakePosition(
							hpShakeAnimationTime,
							hpShakeAnimationLength,
							10,
							90,
							false,
							true));

					damageSequence.OnComplete(
						() =>
						{
							damageSequence.Complete();
							hpTextMesh.transform.localPosition = hpTextPos;
							damageAnimation = false;
						});
				}

				damageStorage = hp;
				hp -= damage;

				if (hp < 0)
				{
					hp = 0;
				}

				hpTextMesh.text = hp.ToString();

				if (!previewRunning)
				{
					// For example, with a rate of 2 and 3 HP left, a hit of 5 kills the enemy and
					// pays 3×2=6, while a non-killing hit of 1 pays 2.
					int getResouce = hp == 0 ? damageStorage * addResouceRate : damage * addResouceRate;

					// リソース発生
					for (int i = 0; i < getResouce; i++)
					{
						UseResouceAnimation useResouce = objectPool.ResouceInstantiate(ObjectPool.PoolObjectType.Resouce);

						if (useResouce == null)
						{
							// When the pool runs out, the remaining count is added straight to
							// resources and score instead of being animated.
							int resourceVal = getResouce - i;
							resourceControl.AddResource(resourceVal);
							resourceControl.AddScore(resourceVal);
							break;
						}
						else
						{
							useResouce.StartAnimation(this.transform.position, this.transform.localScale);
						}
					}
				}

				if (hp <= 0)
				{
					SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "Bomb");

					DestroyEnemy();
				}
				else
				{
					SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "Hit");

					Vector3 hitPoint = hitObjectPoint - this.transform.position;
					hitPoint.Normalize();

					// 衝突したオブジェクトと円の中心を結んだ線と円の外側の交点にパーティクルを発生させる
					Vector3 pos = this.transform.position + hitPoint * (this.transform.localScale.x / 3);

					effectControl.PlayParticle(EffectControl.EffectType.HitEffect, pos, this.transform.rotation, mainColor, 0.0f);
				}
			}

			/// <summary>
			/// 敵を壊す
			/// </summary>
			private void DestroyEnemy()
			{
				// Clearing alive first makes any later Damage call return early. For preview
				// enemies only the pool and the effect are involved.
				alive = false;

				if (!previewRunning)
					gameControl.DestroyEnemy(this);

				objectPool.EnemyPoolUsed(objectType, this);
				effectControl.PlayParticle(EffectControl.EffectType.EnemtDestroyEffect, this.transform.position, this.transform.rotation, mainColor, this.transform.localScale.x);
			}

			void ColorUpdateAnimation()
			{
				float startR = spriteDefaultColor.r;
				float startG = spriteDefaultColor.g;
				float startB = spriteDefaultColor.b;

				float endR = spriteEndColor.r;
				float endG = spriteEndColor.g;
				float endB = spriteEndColor.b;

				float valR = endR - startR;
				float valG = endG - startG;
				float valB = endB - startB;

				float startLength = startPosition.magnitude;

				float myLength = (this.transform.position - Vector3.zero).magnitude;

				// rate runs from 0 at startPosition to 1 at the origin. For example, a start
				// distance of 8 and a current distance of 4 gives 0.5, halfway between the default
				// and end colours. Alpha stays 1 because the colour starts from white.
				float rate = myLength / startLength;

				rate = 1.0f - rate;

				float addR = valR * rate;
				float addG = valG * rate;
				float addB = valB * rate;

				Color color = Color.white;

				color.r = startR + addR;
				color.g = startG + addG;
				color.b = startB + addB;

				for (int i = 1; i < mainSprites.Length; i++)
				{
					mainSprites[i].color = color;
				}
			}

			/// <summary>
			/// 自身を透明にする
			/// </summary>
			void SpriteTransparent(float time)
			{
				// The text fades through a tween, while the sprites lose alpha by 1/time per
				// second in OnUpdate, so sprites starting fully opaque reach zero in about the
				// given time. A time of zero gives an infinite rate.
				float alphaRate = 1.0f / time;

				Sequence seq = DOTween.Sequence();

				seq.Append(DOTween.ToAlpha(() => hpTextMesh.color, num => hpTextMesh.color = num, 0.0f, time));
				seq.OnUpdate(() =>
				{
					for (int i = 0; i < mainSprites.Length; i++)
					{
						Color color = mainSprites[i].color;
						color.a -= alphaRate * Time.deltaTime;

						mainSprites[i].color = color;
					}
				});
				seq.OnComplete(() =>
				{
					seq.Complete();
				});
			}
		}
	}
}
