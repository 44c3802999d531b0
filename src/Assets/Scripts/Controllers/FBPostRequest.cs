/*
 * Pairs a URL with the WWWForm to post there; both are set by the constructor.
 */
using UnityEngine;

public class FBPostRequest {
	public string Url;
	public WWWForm Data;

	public FBPostRequest(string url, WWWForm form) {
		Url = url;
		Data = form;
	}
}
