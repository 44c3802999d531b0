/*
 * Callback type for a downloaded texture; WWWSingleton passes null after a failed download.
 */
using UnityEngine;

public delegate void EventHandlerWWWTexture(Texture2D texture);
