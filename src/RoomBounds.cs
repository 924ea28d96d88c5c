/*
 * Finds the rooms next to this room's box collider and reacts to characters crossing it. One
 * second after Start it casts short rays outward from all four sides at regular steps and files
 * each distinct hit into the matching list. As a trigger, it asks an enemy assigned to this room
 * for a delayed bounds check when the enemy enters, and re-enables voice-over flags when the hero
 * leaves.
 */
using UnityEngine;
using System.Collections.Generic;

public class RoomBounds : MonoBehaviour {
	public List<BoxCollider2D> leftRooms;
	public List<BoxCollider2D> rightRooms;
	public List<BoxCollider2D> bottomRooms;
	public List<BoxCollider2D> topRooms;
	BoxCollider2D thisRoom;
	LayerMask roomLayer;

	void Start () {
		thisRoom = GetComponent<BoxCollider2D>();
		// This builds a single-bit mask for the "Room" layer, so the rays only hit room colliders.
		roomLayer = 1 << LayerMask.NameToLayer("Room");
		// The lists are recreated here, so anything assigned in the inspector is discarded.
		leftRooms = new List<BoxCollider2D>();
		rightRooms = new List<BoxCollider2D>();
		bottomRooms = new List<BoxCollider2D>();
		topRooms = new List<BoxCollider2D>();
		Invoke("setNearRooms", 1);
	}

	void setNearRooms() {
		int MovePerChecking = 20;
		if (thisRoom != null) {
			// The cast truncates the height before the integer division. A height of 100 gives a
			// step of 33, placing rays at min+33, min+66 and min+99.
			MovePerChecking = (int)thisRoom.bounds.size.y/3;
			for (float i = thisRoom.bounds.min.y + MovePerChecking; i < thisRoom.bounds.max.y; i += MovePerChecking) {
				// Each ray starts 1 unit outside the edge and is 3 units long, so it finds rooms
				// whose edge lies 1 to 4 units away.
				RaycastHit2D hit = Physics2D.Raycast(new Vector2(thisRoom.bounds.max.x + 1, i), new Vector2(1, 0), 3, roomLayer);
				if (hit != null && hit.collider != null) {
					BoxCollider2D room = (BoxCollider2D)hit.collider;
					// Several rays can hit the same neighbour; Contains keeps each room in a list
					// once.
					if (!rightRooms.Contains(room))
						rightRooms.Add(room);
				}
				hit = Physics2D.Raycast(new Vector2(thisRoom.bounds.min.x - 1, i), new Vector2(-1, 0), 3, roomLayer);
				if (hit != null && hit.collider != null) {
					BoxCollider2D room = (BoxCollider2D)hit.collider;
					if (!leftRooms.Contains(room))
						leftRooms.Add(room);
				}
			}
			MovePerChecking = (int)thisRoom.bounds.size.x/3;
			for (float i = thisRoom.bounds.min.x + MovePerChecking; i < thisRoom.bounds.max.x; i += MovePerChecking) {
				RaycastHit2D hit = Physics2D.Raycast(new Vector2(i, thisRoom.bounds.max.y + 1), new Vector2(0, 1), 3, roomLayer);
				if (hit != null && hit.collider != null) {
					BoxCollider2D room = (BoxCollider2D)hit.collider;
					if (!topRooms.Contains(room))
						topRooms.Add(room);
				}
				hit = Physics2D.Raycast(new Vector2(i, thisRoom.bounds.min.y - 1), new Vector2(0, -1), 3, roomLayer);
				if (hit != null && hit.collider != null) {
					BoxCollider2D room = (BoxCollider2D)hit.collider;
					if (!bottomRooms.Contains(room))
						bottomRooms.Add(room);
				}
			}
		}
	}

	void OnTriggerEnter2D(Collider2D other) {
		if (other.gameObject.layer == LayerMask.NameToLayer("Enemy")) {
			EnemyPatrol enemy = other.gameObject.GetComponentInParent<EnemyPatrol>();
			// Only spawned enemies whose room collider is this room are checked.
			if (enemy != null && enemy.roomSizeCollider == thisRoom && enemy.isEnemySpawned) {
				enemy.CheckForBoundsWithDelay();
			}
		}
	}

	void OnTriggerExit2D(Collider2D other) {
		if (other.gameObject.layer == LayerMask.NameToLayer("Hero")) {
            LevelManager.Instance.enemyController.EnableAllVoiceOversFlags();
		}
	}
}
