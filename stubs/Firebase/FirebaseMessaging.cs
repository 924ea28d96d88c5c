// Stands in for Firebase Cloud Messaging: no push service is reachable from this machine, so no token or message ever arrives.
using System;

namespace Firebase.Messaging
{
	public class FirebaseMessage
	{
		public string From;
	}

	public class TokenReceivedEventArgs : EventArgs
	{
		public string Token;
	}

	public class MessageReceivedEventArgs : EventArgs
	{
		public FirebaseMessage Message;
	}

	public static class FirebaseMessaging
	{
		public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
		public static event EventHandler<MessageReceivedEventArgs> MessageReceived;
	}
}
