using System.Collections.Generic;
using Facebook.MiniJSON;

namespace TELSALIA
{
	/// <summary>
	/// Graph API helpers for profile pictures: the query asking for a picture's address as data,
	/// and reading that address from the reply.
	/// </summary>
	public static class Util
	{
		public static string GetPictureURL(string facebookID, int width, int height)
		{
			return "/" + facebookID + "/picture?redirect=false&width=" + width + "&height=" + height;
		}

		public static string DeserializePictureURLString(string response)
		{
			return DeserializePictureURLObject(Json.Deserialize(response) as Dictionary<string, object>);
		}

		/// <summary>
		/// A picture object is {"data": {"url": ...}}.
		/// </summary>
		public static string DeserializePictureURLObject(Dictionary<string, object> pictureObj)
		{
			var data = pictureObj["data"] as Dictionary<string, object>;
			return data["url"] as string;
		}
	}
}
