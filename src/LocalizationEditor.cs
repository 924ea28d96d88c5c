/*
 * Empty component marked with ExecuteInEditMode to run in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class LocalizationEditor : MonoBehaviour
{

}
