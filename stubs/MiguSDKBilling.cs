// Stand-in for the carrier SDK's MiguSDKBilling (music setting, more games, about us, sharing, exit):
// the SDK and its screens are not rebuilt; it says what was asked, and its exit quits the game.
using UnityEngine;

public class MiguSDKBilling
{
	public static MiguSDKBilling instance = new MiguSDKBilling();

	public bool IsMusicEnabled()
	{
		return true;
	}

	public void ShowMoreGames()
	{
		Debug.Log("SDK: more games");
	}

	public void ShowAboutUs()
	{
		Debug.Log("SDK: about us");
	}

	public void Share_Screenshot()
	{
		Debug.Log("SDK: share the screenshot");
	}

	public void ExitWithUI()
	{
		Debug.Log("SDK: exit");
		Engine.Quit();
	}
}
