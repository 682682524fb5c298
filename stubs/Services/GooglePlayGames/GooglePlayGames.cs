// Stands in for the Google Play Games plug-in (GooglePlayGames): activating it makes it the Social platform, which, like the engine's own, never signs in.
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : Local
	{
		public static bool DebugLogEnabled;

		public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration configuration) { }

		public static void Activate()
		{
			Social.Active = new PlayGamesPlatform();
		}
	}
}

namespace GooglePlayGames.BasicApi
{
	public struct PlayGamesClientConfiguration
	{
		public class Builder
		{
			public Builder EnableSavedGames()
			{
				return this;
			}

			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration();
			}
		}
	}
}
