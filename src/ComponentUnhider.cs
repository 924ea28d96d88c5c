using UnityEngine;

/// <summary>
/// Holds the objects of a room that stay hidden until a door into the room opens.
/// </summary>
public class ComponentUnhider : MonoBehaviour
{
    public void unlockRoom()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(true);
        }
    }
}
