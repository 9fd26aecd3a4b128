/*
 * Sets a UIStretch's relative width to 320 density-independent pixels as a fraction of the screen
 * width. The density is read from Android's DisplayMetrics at Start, so this works only on
 * Android.
 */
using UnityEngine;

public class SquareSize : MonoBehaviour {

	private float Density ;
	
	void Start () {
			AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject metrics    = new AndroidJavaObject("android.util.DisplayMetrics");
			AndroidJavaObject activity   = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject manager    = activity.Call<AndroidJavaObject>("getWindowManager");
			AndroidJavaObject display    = manager.Call<AndroidJavaObject>("getDefaultDisplay");
			
			display.Call("getMetrics", metrics);
			Density = metrics.Get<float>("density");
	}
	
	private float getPercent(){
			// For example, density 2 on a screen 1080 pixels wide gives 640/1080, about 0.59.
			return (320*Density) / Screen.width;
	}
	
	
	void Update () {
		UIStretch sp = GetComponent<UIStretch>();
		// Recomputed every frame, and only the x part changes.
		sp.relativeSize=new Vector2(getPercent(), sp.relativeSize.y);
	}
	
}
