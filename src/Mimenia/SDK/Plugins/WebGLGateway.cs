namespace Mimenia.SDK.Plugins
{
	/// <summary>
	/// Bridge to the page hosting a WebGL build; other platforms have no page, so the last message is only kept.
	/// </summary>
	public static class WebGLGateway
	{
		public static string LastMessage, LastEvent;

		public static void SendMsg(string message, string eventName)
		{
			LastMessage = message;
			LastEvent = eventName;
		}
	}
}
