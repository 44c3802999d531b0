// Stand-in for RetinaPro for NGUI (oeFun): the device class whose name picks the atlas, backgrounds and resource folders.
using UnityEngine;

/// <summary>
/// The device name is fixed here.
/// </summary>
public class retinaProAtlasController : MonoBehaviour
{
	// One of the names the game switches on ("android600/640/720/800/1080/1200", "iPhone@2x", "iPad").
	public static string realDeviceName = "android800";
}
