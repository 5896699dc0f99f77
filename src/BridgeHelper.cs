/*
 * Forwards game requests such as ad visibility, rating, sharing and dialogs to static Java methods
 * on the current Unity Android activity, with no caching or fallback, so it runs only in an
 * Android player.
 */
using UnityEngine;
public class BridgeHelper : MonoBehaviour {

	/// <summary>
	/// Both fields are resolved once when the class is first used, so the activity must already
	/// exist by then.
	/// </summary>
	private static AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
	private static AndroidJavaObject ajo = ajc.GetStatic<AndroidJavaObject>("currentActivity");

	public static void setAdVisibility(bool isBanner, bool isVisible)
	{
		ajo.CallStatic("setAdVisible", isBanner, isVisible);
	}

	public static void rate()
	{
		ajo.CallStatic("rate");
	}

	public static bool showVungleAd()
	{		
		return ajo.CallStatic<bool>("showVungleAd");
	}

	public static bool isOnline()
	{
		
		return ajo.CallStatic<bool>("isOnline");
	}

	public static void moregame()
	{
		ajo.CallStatic("moregame");
	}

	public static void share()
	{
		ajo.CallStatic("share");
	}

	public static void showDialog(IDialogListener dialogListener, string objectName, string PositiveMethod, string NegativeMethod)
	{
		ajo.CallStatic("showDialog", objectName, PositiveMethod, NegativeMethod);
	}

	public interface IDialogListener{
		void DialogButtonClicked(int buttonIndex);
	}
	

}
