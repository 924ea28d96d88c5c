// Stands in for HOTween's PlugVector3Path: the points a Vector3 property is tweened through, after its current value.
using UnityEngine;

namespace Holoville.HOTween.Plugins
{
	public class PlugVector3Path
	{
		internal readonly Vector3[] path;

		public PlugVector3Path(Vector3[] path, PathType pathType)
		{
			this.path = path;
		}
	}
}
