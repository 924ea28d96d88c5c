// Stands in for the device's video player plugin (com.ittipon.unityvideoview.VideoViewPlugin): there is no screen, so a video ends at once and the plugin reports it, on the next frame, to the named callback object as the native side would.
using UnityEngine;

namespace com.ittipon.unityvideoview
{
	public class VideoViewPlugin
	{
		public void Init(string name, string title, string url, bool showSkip)
		{
			SdkCallbacks.Post(() => { GameObject target = GameObject.Find(name); if (target != null) target.SendMessage("onVideoFinish", title); });
		}

		public void CloseMediaPLayer(string name) { }

		public void Destroy() { }
	}
}
