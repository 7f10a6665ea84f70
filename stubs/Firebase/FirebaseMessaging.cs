// Stand-in of Firebase Cloud Messaging and Invites (Firebase.Messaging, Firebase.Invites), not Firebase itself:
// nothing arrives by itself; the host raises the messaging events with the Raise... functions; no invitation arrives.
using System;
using System.Threading.Tasks;

namespace Firebase.Messaging
{
	public class FirebaseNotification
	{
		public string Body { get; internal set; }
	}

	public class FirebaseMessage
	{
		public FirebaseNotification Notification { get; internal set; }
	}

	public class TokenReceivedEventArgs : EventArgs
	{
		public string Token { get; internal set; }
	}

	public class MessageReceivedEventArgs : EventArgs
	{
		public FirebaseMessage Message { get; internal set; }
	}

	public static class FirebaseMessaging
	{
		public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
		public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

		public static void Subscribe(string topic) { }

		/// <summary>Host hook: the device got a registration token.</summary>
		public static void RaiseTokenReceived(string token)
		{
			if (TokenReceived != null) TokenReceived(null, new TokenReceivedEventArgs { Token = token });
		}

		/// <summary>Host hook: a push message with this notification text arrived.</summary>
		public static void RaiseMessageReceived(string body)
		{
			var message = new FirebaseMessage { Notification = new FirebaseNotification { Body = body } };
			if (MessageReceived != null) MessageReceived(null, new MessageReceivedEventArgs { Message = message });
		}

		internal static void ResetForTests()
		{
			TokenReceived = null;
			MessageReceived = null;
		}
	}
}

namespace Firebase.Invites
{
	public class InviteReceivedEventArgs : EventArgs
	{
		public string InvitationId { get; }
		public Uri DeepLink { get; }
	}

	public class InviteErrorReceivedEventArgs : EventArgs
	{
	}

	public static class FirebaseInvites
	{
		public static event EventHandler<InviteReceivedEventArgs> InviteReceived;
		public static event EventHandler InviteNotReceived;
		public static event EventHandler<InviteErrorReceivedEventArgs> ErrorReceived;

		public static Task ConvertInvitationAsync(string invitationId) { return Task.CompletedTask; }
	}
}
