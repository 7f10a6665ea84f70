// Stand-in of Firebase Authentication (Firebase.Auth), not Firebase itself: a Facebook credential signs in at once
// as a user whose id is derived from the token ("fb:" and a stable hash), and StateChanged is raised.
using System;
using System.Threading.Tasks;

namespace Firebase.Auth
{
	public class Credential
	{
		internal readonly string Token;
		internal Credential(string token) { Token = token; }
	}

	public static class FacebookAuthProvider
	{
		public static Credential GetCredential(string accessToken) { return new Credential(accessToken); }
	}

	public class FirebaseUser
	{
		internal FirebaseUser(string id) { UserId = id; }
		public string UserId { get; private set; }
	}

	public class FirebaseAuth
	{
		public static FirebaseAuth DefaultInstance { get; private set; } = new FirebaseAuth();

		public FirebaseUser CurrentUser { get; private set; }

		public event EventHandler StateChanged;

		public Task<FirebaseUser> SignInWithCredentialAsync(Credential credential)
		{
			uint hash = 2166136261;
			foreach (char c in credential.Token) hash = (hash ^ c) * 16777619;
			CurrentUser = new FirebaseUser("fb:" + hash.ToString("x8"));
			if (StateChanged != null) StateChanged(this, EventArgs.Empty);
			return Task.FromResult(CurrentUser);
		}

		internal static void ResetForTests() { DefaultInstance = new FirebaseAuth(); }
	}
}
