/*
 * Component whose only method, Start, has an empty body.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreScreen : MonoBehaviour
{
	private void Start()
	{
	}
}
