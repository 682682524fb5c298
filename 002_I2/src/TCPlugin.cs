/*
 * On Android only, gets Unity's current activity and schedules a static Java method, named by the
 * constants below, with that activity as its argument. On other platforms Init returns at once.
 */
using UnityEngine;

public class TCPlugin
{
	public const string Version = "8-1.19"; 

    private const string pluginClassName = "com.sollenex.mobile.burritobison3.google.Runable";
    private const string methodName = "run";

    public static void Init()
    {
        if (Application.platform != RuntimePlatform.Android)
            return;

        var cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var curActivity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        var pluginClass = new AndroidJavaClass(pluginClassName);

        var runnable = new AndroidJavaRunnable(() =>
            {
                pluginClass.CallStatic(methodName, curActivity);
            });

        // The call runs on the activity's UI thread, not on the thread that called Init.
        curActivity.Call("runOnUiThread", runnable);
    }
}
