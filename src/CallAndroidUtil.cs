using UnityEngine;

public class CallAndroidUtil
{
	static CallAndroidUtil instance;

	public static CallAndroidUtil GetInstance
	{
		get
		{
			if (instance == null)
			{
				instance = new CallAndroidUtil();
			}
			return instance;

        }

		set
		{
			instance = value;
        }
    }


    /// <param name="str"> What do you want to do in android </param>
	public void CallAndroid(string str, params object[] args)
	{
#if UNITY_EDITOR
#elif UNITY_ANDROID
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {         
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    jo.Call(str, args);
            }
            }
#endif
    }
}
