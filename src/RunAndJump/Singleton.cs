/*
 * Gives each subclass one static instance. Every construction overwrites it with the newest
 * object, and Instance otherwise adds the component to a shared "Singleton" GameObject that is
 * kept across scene loads. Instantiate only forces that creation early.
 */
using UnityEngine;




namespace RunAndJump

{
	public class Singleton<T> : MonoBehaviour where T : class

	{

		private static T instance;



		public Singleton()

		{

			instance = this as T;

		}



		public static T Instance

		{

			get

			{

				if (instance == null)

				{

					instance = SingletonManager.Go.AddComponent(typeof(T)) as T;

				}

				

				return instance;

			}

		}



		public static void Instantiate()

		{

			instance = Instance;

		}

	}

}



namespace RunAndJump

{

	public class SingletonManager

	{

		private static GameObject go = null;



		public static GameObject Go

		{

			get

			{

				if (go == null)

				{

					go = new GameObject("Singleton");

					GameObject.DontDestroyOnLoad(go);

				}



				return go;

			}

		}

	}

}
