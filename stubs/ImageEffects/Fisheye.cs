// Stands in for the standard-assets Fisheye camera effect, switched on and off as a component (no frame is rendered here).
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class Fisheye : MonoBehaviour
	{
		public void EnableFisheye()
		{
			enabled = true;
		}

		public void DisableFishEye()
		{
			enabled = false;
		}
	}
}
