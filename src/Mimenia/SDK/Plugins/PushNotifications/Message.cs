namespace Mimenia.SDK.Plugins.PushNotifications
{
	/// <summary>
	/// Something that wants push messages scheduled (e.g. a ship's arrival).
	/// </summary>
	public interface ISender
	{
		Message[] PushMessage();
	}

	/// <summary>
	/// A push message due at an absolute Clocks time, its text a language key.
	/// </summary>
	public class Message
	{
		public readonly string Id;
		public readonly long Time;
		public readonly string TextKey;

		public Message(string _id, long _time, string _textKey)
		{
			Id = _id;
			Time = _time;
			TextKey = _textKey;
		}
	}
}
