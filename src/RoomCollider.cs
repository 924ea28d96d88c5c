/*
 * Tracks which Room-layer trigger this object is in and points the camera controller at that
 * room's collider. The camera is reset only when the current room itself is exited.
 */
using UnityEngine;

public class RoomCollider : MonoBehaviour {
	GameObject CurrentRoom;

	void OnTriggerEnter2D(Collider2D other) {
		if (other.gameObject.layer == LayerMask.NameToLayer("Room")) {
			// Re-entering the current room does not reset the extents.
			if (other.gameObject != CurrentRoom) {
				CurrentRoom = other.gameObject;
				LevelManager.Instance.cameraController.setRoomExtents(other.GetComponent<BoxCollider2D>());
			}
		}
	}

	void OnTriggerExit2D(Collider2D other) {
		if (other.gameObject.layer == LayerMask.NameToLayer("Room")) {
			// Exits from other overlapping rooms are ignored: entering A, then B, then leaving A
			// keeps B's extents.
			if (other.gameObject == CurrentRoom) {
				LevelManager.Instance.cameraController.resetRoomExtents();
				CurrentRoom = null;
			}
		}
	}
}
