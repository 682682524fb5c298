using System;

namespace TELSALIA
{
	/// <summary>
	/// Links used when sharing a score; the same placeholders as FPI's invite links.
	/// </summary>
	public static class Constants
	{
		public static readonly Uri fbShareURI = new Uri("https://fb.me/YOUR_APP_LINK_ID");
		public static readonly Uri fbSharePicURI = new Uri("https://lh3.googleusercontent.com/YOUR_PREVIEW_IMAGE_ID");
	}
}
