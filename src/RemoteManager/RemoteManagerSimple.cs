using UnityEngine;
using System.Collections;

public class RemoteManagerSimple : MonoBehaviour
{
	public string url;
	public WWWForm form;
	
	/// <summary>
	/// Call this instance.
	/// </summary>
	public void Call ()
	{
		StartCoroutine(GetResponse());
	}
	
	/// <summary>
	/// Gets the response.
	/// </summary>
	/// <returns>
	/// The response.
	/// </returns>
	IEnumerator GetResponse ()
	{	
		WWW res;
		// Without a form the request is a GET; with one it is a POST.
		if (form == null) {
			res = new WWW(url);
		}
		else {
			res = new WWW(url, form);
		}
		yield return res;
		
		// Each call raises exactly one of the two events, both with the response text or the error
		// text.
		if (res.error != null)
		{
			FailHandler(res.error);
			
		}else {
			SuccesHandler(res.text);
		}
	}
	
	public delegate void SendResponse(string response);
	public event SendResponse SuccesHandler;
	public event SendResponse FailHandler;
}
