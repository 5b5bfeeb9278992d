/*
 * Lazily creates one shared wrapper. When Global reports a phone, it fetches Unity's current
 * Android activity and forwards named Java method calls to it, logging each call. Off the phone
 * every call is skipped, and callFuncReturn gives true while callFuncInt gives 0.
 */
using UnityEngine; 






public class ADSdk  

{

	AndroidJavaObject jo;



	static ADSdk instance;



	public static ADSdk In()

	{

		if (instance == null)

		{

			instance = new ADSdk ();

			// init runs only here, once, so jo is set only if onPhone already held at first
			// access.
			instance.init (); 

		}		

		return instance;

	}



	public void init( )

	{

			if (Global.In().onPhone)

			{

			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");

			jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

			}

	}



	public void callFuncStr(string _func, string _str )

	{

			if (Global.In().onPhone)

			{

			Debug.Log("callFuncStr   : "+ _func +" "+_str);

			jo.Call(_func,_str );

			}

	}



	public void callFunc(string _func ,  params object[] _para )

	{	

			if (Global.In().onPhone)

			{

			Debug.Log("call fun   : "+ _func);

			// An array is null only when null is passed outright; the Java method is then called
			// with no arguments.
			if (_para == null)

				jo.Call(_func);

			else

				jo.Call(_func, _para );

			}	

	}



	public bool callFuncReturn(string _func ,  params object[] _para )

	{


		if (Global.In().onPhone)

		{

			Debug.Log("call fun   : "+ _func);

		if (_para == null)

			return jo.Call<bool>(_func);

		else

			return jo.Call<bool>(_func, _para );

		}

		else

		return true;

	}



	public int callFuncInt(string _func ,  params object[] _para )

	{

			if (Global.In().onPhone)

			{

				Debug.Log("call callFuncInt   : "+ _func);

		if (_para == null)

				return jo.Call<int>(_func );

		else

			return jo.Call<int>(_func, _para );

			}

			return 0;

	}

}
