/*
 * A component that only holds an age-gate availability flag and a device token, which is empty by
 * default.
 */
using UnityEngine;


namespace Prime31
{
	public class NotificationHandler : MonoBehaviour
	{
		public bool ageGateValueAvailbale;
		public string deviceToken = string.Empty;
	}
}
