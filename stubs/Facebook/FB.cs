// Stand-in of the Facebook SDK for Unity (Facebook.Unity), not Facebook itself: nothing leaves the machine.
// FacebookStandIn (host side) says who is signed in, with profile and friends; FB answers from that, keeps the app
// requests, shares and feed posts it is asked for (refusing as many link shares as FacebookStandIn.ShareRefusals says),
// and FB.Canvas.Pay answers unpaid unless FacebookStandIn.Pays is set.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod
	{
		GET
	}

	public interface IResult
	{
		string Error { get; }
		string RawResult { get; }
		IDictionary<string, object> ResultDictionary { get; }
	}

	public interface IGraphResult : IResult { }
	public interface ILoginResult : IResult { }
	public interface IShareResult : IResult { }
	public interface IAppRequestResult : IResult { }
	public interface IPayResult : IResult { }

	/// <summary>The one result class behind every callback type.</summary>
	class Result : IGraphResult, ILoginResult, IShareResult, IPayResult
	{
		internal Result(string error, Dictionary<string, object> values = null)
		{
			Error = error;
			ResultDictionary = values ?? new Dictionary<string, object>();
			RawResult = error == null ? JsonSerializer.Serialize(ResultDictionary, options) : null;
		}

		static readonly JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		internal Result(string error, string raw) : this(error) { RawResult = raw; }

		public string Error { get; private set; }
		public string RawResult { get; private set; }
		public IDictionary<string, object> ResultDictionary { get; private set; }
	}

	public class AccessToken
	{
		internal AccessToken(string userId, string token) { UserId = userId; TokenString = token; }

		public static AccessToken CurrentAccessToken { get; internal set; }

		public string UserId { get; private set; }
		public string TokenString { get; private set; }
	}

	public static class FB
	{
		const string NotLoggedIn = "not logged in";

		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		public static void Init(InitDelegate onInitComplete)
		{
			if (onInitComplete != null) onInitComplete();
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			LogIn(callback);
		}

		public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			LogIn(callback);
		}

		static void LogIn(FacebookDelegate<ILoginResult> callback)
		{
			if (FacebookStandIn.UserId != null) AccessToken.CurrentAccessToken = new AccessToken(FacebookStandIn.UserId, FacebookStandIn.Token);
			Result r = IsLoggedIn
				? new Result(null, new Dictionary<string, object> { { "user_id", FacebookStandIn.UserId }, { "access_token", FacebookStandIn.Token } })
				: new Result(NotLoggedIn);
			if (callback != null) callback(r);
		}

		public static void LogOut() { AccessToken.CurrentAccessToken = null; }

		/// <summary>Answers "/me..." with the profile and "/me/friends..." with {"data": [friends]}.</summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
		{
			string path = query.Split('?')[0].TrimEnd('/');
			Result r = !IsLoggedIn ? new Result(NotLoggedIn)
				: path == "/me" ? new Result(null, FacebookStandIn.Profile)
				: path == "/me/friends" ? new Result(null, "{\"data\":[" + string.Join(",", FacebookStandIn.Friends) + "]}")
				: new Result("unknown graph path " + path);
			if (callback != null) callback(r);
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
			int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			FacebookStandIn.AppRequests.Add(new FacebookStandIn.AppRequestSent { Message = message, Filters = filters == null ? null : filters.ToList(), MaxRecipients = maxRecipients });
		}

		public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
		{
			string error = !IsLoggedIn ? NotLoggedIn : FacebookStandIn.ShareRefusals > 0 ? "share refused" : null;
			if (error == null) FacebookStandIn.ShareLinks.Add(contentTitle);
			else if (IsLoggedIn) FacebookStandIn.ShareRefusals--;
			if (callback != null) callback(new Result(error));
		}

		public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "", Uri picture = null,
			string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
		{
			if (IsLoggedIn) FacebookStandIn.FeedShares.Add(toId);
			if (callback != null) callback(new Result(IsLoggedIn ? null : NotLoggedIn));
		}

		public static class Canvas
		{
			/// <summary>Billing: unpaid (Error set) unless FacebookStandIn.Pays; paid gives ResultDictionary["request_id"] = requestId.</summary>
			public static void Pay(string product, string action = "purchaseitem", int quantity = 1, int? quantityMin = null, int? quantityMax = null,
				string requestId = null, string pricepointId = null, string testCurrency = null, FacebookDelegate<IPayResult> callback = null)
			{
				Result r = FacebookStandIn.Pays ? new Result(null, new Dictionary<string, object> { { "request_id", requestId } }) : new Result("payment not made");
				if (callback != null) callback(r);
			}
		}
	}

	/// <summary>Host/test side of the Facebook stand-in (not a Facebook API).</summary>
	public static class FacebookStandIn
	{
		public class AppRequestSent
		{
			public string Message;
			public List<object> Filters;
			public int? MaxRecipients;
		}

		/// <summary>The Facebook user of this device (null: nobody); login signs this user in.</summary>
		public static string UserId { get; private set; }
		public static string Token { get; private set; }
		/// <summary>"/me" answer, a JSON object such as {"id":..,"name":..,"first_name":..,"gender":..,"birthday":..}.</summary>
		public static string Profile;
		/// <summary>"/me/friends" entries, each a JSON object.</summary>
		public static readonly List<string> Friends = new List<string>();
		/// <summary>Set by a test's own call: FB.Canvas.Pay then pays.</summary>
		public static bool Pays;
		/// <summary>Set by a test's own call: that many link shares that follow are refused.</summary>
		public static int ShareRefusals;

		public static readonly List<AppRequestSent> AppRequests = new List<AppRequestSent>();
		/// <summary>The titles of the links shared and the ids of the feeds posted to.</summary>
		public static readonly List<string> ShareLinks = new List<string>();
		public static readonly List<string> FeedShares = new List<string>();

		/// <summary>Signs this user in (AccessToken.CurrentAccessToken follows) with that profile and friends.</summary>
		public static void SignIn(string userId, string token, string profile, params string[] friends)
		{
			UserId = userId;
			Token = token;
			Profile = profile;
			Friends.Clear();
			Friends.AddRange(friends);
			AccessToken.CurrentAccessToken = new AccessToken(userId, token);
		}

		/// <summary>Nobody signed in, no profile or friends, nothing kept, unpaid.</summary>
		public static void Reset()
		{
			UserId = Token = Profile = null;
			Friends.Clear();
			AppRequests.Clear();
			ShareLinks.Clear();
			FeedShares.Clear();
			Pays = false;
			ShareRefusals = 0;
			AccessToken.CurrentAccessToken = null;
		}
	}
}
