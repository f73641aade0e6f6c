/*
 * Tracks how far a pooled bullet has travelled and hands it back to its ObjectPool once it passes
 * its range or touches an enemy-tagged collider. OnCreate is called once to store the pool and
 * GameControl and to subscribe to the fade event. BulletInitialSetting arms the bullet for each
 * shot and then calls the BulletSetting hook that subclasses can override. The alive flag stops a
 * bullet that has already been returned from reacting to further frames or hits.
 */
using UnityEngine;
using DG.Tweening;

namespace TelvaBex
{
	namespace CalnoTor
	{
		public class Bullet : MonoBehaviour
		{
			[SerializeField]
			protected SpriteRenderer spriteRenderer = default;

			[SerializeField]
			protected float speed = 5.0f;

			private Vector3 moveVec = Vector3.zero;
			/// <summary>
			/// Distance covered since the bullet was armed. It is reset in BulletInitialSetting and
			/// OnAwake and is compared against rangeDistance.
			/// </summary>
			private float moveDistance = 0.0f;
			/// <summary>
			/// Magnitude of the move vector. It scales the distance added each frame, so a longer
			/// move vector uses up the range faster.
			/// </summary>
			private float moveLength = 0.0f;

			private float rangeDistance = 10.0f;

			private ObjectPool objectPool = null;
			private ObjectPool.PoolObjectType bulletType = ObjectPool.PoolObjectType.NormalBullet;

			private GameControl gameControl = null;

			private int attackPower = 1;

			private bool alive = false;

			private bool previewRunning = false;

			protected GameControl GameControl
			{
				get { return gameControl; }
			}

			protected ObjectPool.PoolObjectType BulletType
			{
				get { return bulletType; }
			}

			protected ObjectPool ObjectPool
			{
				get { return objectPool; }
			}

			protected Vector3 MoveVec
			{
				get
				{
					return moveVec;
				}
				set
				{
					moveVec = value;
				}
			}

			protected bool PreviewRunning
			{
				get { return previewRunning; }
				set { previewRunning = value; }
			}

			protected bool Alive
			{
				get { return alive; }
				set { alive = value; }
			}

			public Color SpriteColor
			{
				set { spriteRenderer.color = value; }
			}

			public int AttackPower
			{
				get
				{
					return attackPower;
				}
			}

			public void BulletInitialSetting(
				Vector3 mVec,
				int aPower,
				float rDistance,
				ObjectPool.PoolObjectType bType,
				Color mainColor,
				bool isPreview = false
				)
			{
				moveVec = mVec;
				moveLength = mVec.magnitude;
				attackPower = aPower;
				rangeDistance = rDistance;
				bulletType = bType;
				spriteRenderer.color = mainColor;
				// Preview bullets keep counting distance even when the game state is not Game.
				previewRunning = isPreview;
				alive = true;
				// 初期化
				moveDistance = 0.0f;
				BulletSetting();
			}

			protected virtual void BulletSetting()
			{

			}

			public void OnCreate(ObjectPool pool, GameControl control)
			{
				objectPool = pool;
				gameControl = control;

				if (gameControl != null)
					gameControl.TransparentAction += SpriteTransparent;
			}

			private void OnDestroy()
			{
				if (gameControl != null)
					gameControl.TransparentAction -= SpriteTransparent;
			}

			public void OnAwake()
			{
				moveDistance = 0.0f;
				gameObject.SetActive(true);
			}

			public void OnSleep()
			{
				gameObject.SetActive(false);
			}

			protected virtual void Update()
			{
				if (!alive)
				{
					// 生きてなかったら
					return;
				}

				if (!previewRunning)
				{
					// プレビューじゃなかったら
					if (gameControl.GameStates != GameControl.GameState.Game)
					{
						// ゲーム中じゃなかったら
						return;
					}
				}

				// Distance is only counted here and the transform is not moved. For example, a
				// move vector of length 1 at speed 5 covers 5 units per second, so it passes a
				// range of 10 after about 2 seconds of play.
				moveDistance += moveLength * speed * Time.deltaTime;

				if (moveDistance > rangeDistance)
				{
					// 射程距離を超えた
					DestroyBullet();
				}
			}

			protected virtual void OnTriggerEnter2D(Collider2D collision)
			{
				if (!alive)
				{
					// 生きてなかったら
					return;
				}

				if (collision.gameObject.tag == Const.TagEnemy || collision.gameObject.tag == Const.TagThroughEnemy)
				{
					// 敵に衝突
					DestroyBullet();
				}
			}

			protected virtual void DestroyBullet()
			{
				// The bullet is handed back to the pool before alive is cleared, so Update and
				// OnTriggerEnter2D ignore it until it is armed again.
				objectPool.BulletPoolUsed(bulletType, this);
				alive = false;
			}

			void SpriteTransparent(float time)
			{
				// Fades only the sprite's alpha to zero over the given time. The other colour
				// channels are left unchanged.
				DOTween.ToAlpha(() => spriteRenderer.color, num => spriteRenderer.color = num, 0.0f, time);
			}
		}
	}
}
