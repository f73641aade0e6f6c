/*
 * A generic MonoBehaviour singleton base: it keeps the first instance, destroys later duplicates
 * in Awake, and keeps the survivor across scene loads. Instance falls back to a scene search when
 * nothing has registered yet.
 */
using UnityEngine;

namespace TelvaBex {
	// シングルトンパターンのMonoBehaviourクラスを継承する場合はこのクラスを使う
	// 継承の際はコンストラクタにprotectedやprivateを使わないこと
	// 例．public class ConcreteClass : SingletonMonoBehaviour<ConcreteClass>
	public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
	{
		// instanceにシーン上の各コンポーネントを代入するとその各コンポーネントが「別のもの」となり参照されなくなることへの対策
		protected static T instance;
		protected virtual void Awake(){
			// A second object of the same type destroys its whole GameObject and does not
			// register.
			if (instance != null) {
				T t = this as T;
				if (instance != t) {
					Destroy (gameObject);
					return;
				}
			}
			instance = this as T;
			// The singleton's GameObject is not unloaded when scenes change.
			DontDestroyOnLoad(this.gameObject);
		}

		// instance._____ でinspectorの値が初期化されたものになってシーン上の値にならない対策
		public static T Instance
		{
			get
			{
				// Searches the scene only while no instance is set; when none exists the result
				// stays null.
				if (instance == null) {
					// シーン中から該当クラスの型を探す
					instance = FindObjectOfType<T>();
				}

				return instance;
			}
		}

		public static bool IsNullInstance
		{
			get {
				// Unlike Instance, this never searches the scene, so it reads true before any
				// instance's Awake has run.
				return (instance == null);
			}
		}
	}
}
