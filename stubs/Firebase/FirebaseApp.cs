// Stand-in of the Firebase app, analytics and editor SDK parts (Firebase, Firebase.Analytics, Firebase.Unity.Editor,
// Firebase.RemoteConfig), not Firebase itself: dependencies are always available, analytics keeps the user properties
// set, the editor database address is not used (there is one database).
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase
{
	public enum DependencyStatus
	{
		Available,
		UnavailableOther
	}

	public class FirebaseApp
	{
		public static FirebaseApp DefaultInstance { get; } = new FirebaseApp();

		public static DependencyStatus CheckDependencies() { return DependencyStatus.Available; }

		public static Task FixDependenciesAsync() { return Task.CompletedTask; }

		/// <summary>Host hook: resets the whole Firebase stand-in (database, sign-in, analytics, messaging, invites).</summary>
		public static void ResetForTests()
		{
			Database.FirebaseDatabase.ResetForTests();
			Auth.FirebaseAuth.ResetForTests();
			Analytics.FirebaseAnalytics.UserProperties.Clear();
			Messaging.FirebaseMessaging.ResetForTests();
		}
	}
}

namespace Firebase.Analytics
{
	public static class FirebaseAnalytics
	{
		/// <summary>Host/test side: the user properties set so far.</summary>
		public static readonly Dictionary<string, string> UserProperties = new Dictionary<string, string>();

		public static void SetUserProperty(string name, string property) { UserProperties[name] = property; }
	}
}

namespace Firebase.Unity.Editor
{
	public static class FirebaseEditorExtensions
	{
		public static void SetEditorDatabaseUrl(FirebaseApp app, string url) { }
	}
}

namespace Firebase.RemoteConfig
{
	// The game imports this namespace and uses nothing from it.
	static class Unused
	{
	}
}
