/*
 * Sends a recorded camera event to the matching live camera during replay. It scans the
 * controller's camera list for the first entry whose cameraId equals the recorded index and
 * forwards the action type to that camera. If no camera has that index, the event is ignored.
 */
using UnityEngine;

/// <summary>
/// Camera replay.
/// </summary>
public class IM_CameraReplay
{
	public CameraObjectsController cameraObjectsController;

	#region Camera Replay
	/// <summary>
	/// Processes the camera replay.
	/// </summary>
	/// <param name="cameraData">Camera data.</param>
	public void ProcessCameraReplay (CameraData cameraData)
	{
		for (int index = 0; index < cameraObjectsController.camerasList.Count; index ++) {
			if (cameraObjectsController.camerasList [index].cameraId == cameraData.cameraIndex) {
				ProcessReplay (cameraObjectsController.camerasList [index], cameraData);
				break;
			}
		}
	} 

	/// <summary>
	/// Processes the replay.
	/// </summary>
	void ProcessReplay (CCCameraController cameraController, CameraData cameraData)
	{
		// None has no case here, so a None record does nothing.
		switch (cameraData.actionType) {
		
		case CameraData.ActionType.Shoot:
		case CameraData.ActionType.Hack:
		case CameraData.ActionType.Detection:
		case CameraData.ActionType.PlayerExit:
			cameraController.ProcessCameraActionInReplay (cameraData.actionType);
			break;
		}
	}
	#endregion Camera Replay
}
