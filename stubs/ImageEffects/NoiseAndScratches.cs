// Stands in for the standard-assets NoiseAndScratches camera effect, switched on and off as a component (no frame is rendered here).
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class NoiseAndScratches : MonoBehaviour
	{
		public void EnableNoiseAndScratches()
		{
			enabled = true;
		}

		public void DisableFishEye()
		{
			enabled = false;
		}
	}
}
