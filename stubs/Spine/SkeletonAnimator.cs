// Stands in for Spine's SkeletonAnimator (the skeleton renderer driven by an Animator): a plain component with nothing to draw here.
using UnityEngine;

namespace Spine.Unity
{
	public class SkeletonAnimator : MonoBehaviour
	{
	}
}
