/*
 * Gives each MonoBehaviour subclass T a single instance that is found in the scene or created on a
 * new GameObject that survives scene loads; once such an instance is destroyed, Instance returns
 * null.
 */
using UnityEngine;

namespace Analytics
{
	public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T s_Instance = null;
		/// <summary>
		/// Only OnDestroy sets this, and nothing resets it, so from then on Instance returns null.
		/// </summary>
		private static bool s_IsDestroyed = false;

		public static T Instance
		{
			get
			{
				if (MonoSingleton<T>.s_IsDestroyed)
				{
					return null;
				}

				// Instantiate the instance if it doesn't exist.
				if (s_Instance == null)
				{
					MonoSingleton<T>.s_Instance = FindObjectOfType(typeof(T)) as T;
					if (s_Instance == null)
					{
						GameObject go = new GameObject(typeof(T).Name);
						DontDestroyOnLoad(go);
						MonoSingleton<T>.s_Instance = go.AddComponent(typeof(T)) as T;
					}
				}

				return MonoSingleton<T>.s_Instance;
			}
		}

		protected virtual void OnDestroy()
		{
			if (s_Instance)
			{
				Destroy(s_Instance);
			}

			s_Instance = null;
			s_IsDestroyed = true;
		}
	}
}
