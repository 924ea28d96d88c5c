using UnityEngine;


/// <summary>
/// Inapp controller.
/// </summary>
public class InappController : MonoBehaviour
{

}
