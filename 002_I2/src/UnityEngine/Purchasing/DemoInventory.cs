/*
 * Logs a message for the product id passed to Fulfill. One known id gets a fixed message, and any
 * other id is logged, quoted, as unrecognized.
 */
using UnityEngine;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	/// <summary>
	/// This is used for tests 
	/// </summary>
	[AddComponentMenu("")]
	public class DemoInventory : MonoBehaviour
	{
		private static Dictionary<string, int> purchaseCounts;

		public void Fulfill(string productId)
		{
			switch (productId)
			{
				case "100.gold.coins":
					Debug.Log ("You Got Money!");
					break;
				default:
					Debug.Log (string.Format("Unrecognized productId \"{0}\"", productId));
					break;
			}
		}
	}
}
