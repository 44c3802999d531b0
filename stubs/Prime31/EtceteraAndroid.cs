// Stand-in for the Prime31 Etcetera plugin (Android): logs the review prompt and the e-mail composer it would show.
using UnityEngine;

public static class EtceteraAndroid
{
	/// <summary>
	/// isAmazonAppStore is ignored here.
	/// </summary>
	public static void askForReviewNow(string title, string message, bool isAmazonAppStore = false)
	{
		Debug.Log("[EtceteraAndroid] review prompt: " + title + " / " + message);
	}

	public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML)
	{
		Debug.Log("[EtceteraAndroid] e-mail composer to " + toAddress + ": " + subject + " / " + text);
	}
}
