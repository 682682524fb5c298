// Stands in for the Facebook SDK (Facebook.Unity): the SDK initialises, but no one is ever logged in; logins answer cancelled, and Graph, invite, request and share calls answer an error, on the next frame.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public enum HttpMethod { GET, POST }

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		string RawResult { get; }
	}

	public interface ILoginResult : IResult { }
	public interface IGraphResult : IResult { }
	public interface IAppRequestResult : IResult { }
	public interface IShareResult : IResult { }
	public interface IAppInviteResult : IResult { }

	class StandInResult : ILoginResult, IGraphResult, IAppRequestResult, IShareResult, IAppInviteResult
	{
		public string Error { get; set; }
		public bool Cancelled { get; set; }
		public string RawResult { get { return string.Empty; } }
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get { return null; } }
		public IEnumerable<string> Permissions { get; private set; }
	}

	public static class FB
	{
		const string notLoggedIn = "Not logged in";

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return false; } }

		/// <summary>
		/// onHideUnity and authResponse are never used here, while the SDK calls onHideUnity when
		/// the game is hidden or shown again; only onInitComplete runs, one frame later.
		/// </summary>
		public static void Init(Action onInitComplete, Action<bool> onHideUnity, string authResponse)
		{
			StandInFrame.Later(() => { IsInitialized = true; onInitComplete(); });
		}

		/// <summary>
		/// This stub records nothing, unlike the SDK, which logs an app activation event.
		/// </summary>
		public static void ActivateApp() { }

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action<ILoginResult> callback)
		{
			Answer(callback, new StandInResult { Cancelled = true });
		}

		public static void LogInWithPublishPermissions(IEnumerable<string> permissions, Action<ILoginResult> callback)
		{
			Answer(callback, new StandInResult { Cancelled = true });
		}

		public static void LogOut() { }

		public static void API(string query, HttpMethod method, Action<IGraphResult> callback, IDictionary<string, string> formData = null)
		{
			Answer(callback, new StandInResult { Error = notLoggedIn });
		}

		public static void AppRequest(string message, string[] to, IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data, string title, Action<IAppRequestResult> callback)
		{
			Answer(callback, new StandInResult { Error = notLoggedIn });
		}

		public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, Uri photoURL, Action<IShareResult> callback)
		{
			Answer(callback, new StandInResult { Error = notLoggedIn });
		}

		static void Answer<T>(Action<T> callback, StandInResult result) where T : IResult
		{
			StandInFrame.Later(() => callback((T)(object)result));
		}

		public static class Mobile
		{
			public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl, Action<IAppInviteResult> callback)
			{
				Answer(callback, new StandInResult { Error = notLoggedIn });
			}
		}
	}
}
