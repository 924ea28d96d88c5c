/*
 * Holds four launch-stage completion flags, each starting false.
 */
using UnityEngine;

public class GameLaunchStates  {


		public bool logoLoadingCompleted = false;
		public bool launchOperationsCompleted = false;
		public bool gameSceneLoaded = false;
		public bool splashLoadingCompleted = false;





}
