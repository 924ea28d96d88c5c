// Stands in for Unity's standard-assets ImageEffectBase: the camera effect's shader and its material (no frame is rendered here).
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class ImageEffectBase : MonoBehaviour
	{
		public Shader shader;
		Material m_Material;

		protected Material material
		{
			get
			{
				if (m_Material == null) m_Material = new Material(shader);
				return m_Material;
			}
		}
	}
}
