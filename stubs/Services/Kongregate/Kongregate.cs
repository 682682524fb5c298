// Stands in for the Kongregate mobile SDK (global type KongregateAPI, namespaces Kongregate and KongregateMobile): no account is ever logged in and the inventory stays empty; the API is ready one frame after Initialize; stats, analytics and the Kongregate window opened are recorded in StandInLog; a receipt verifies only for a purchase a test made succeed (StandInStore.SucceedNextPurchase).
using System;
using System.Collections.Generic;
using UnityEngine;
using Kongregate;
using KongregateMobile;

public class KongregateAPI
{
	public static class Settings
	{
		public static bool Debug;
		public static int SwrveAppId;
		public static string SwrveApiKey, AdjustEnvironment, AdjustAppToken;
		public static Dictionary<string, object> SwrveConfig, AdjustEventTokenMap;
	}

	static KongregateAPI api;
	bool ready;
	Action<string, string> listener;
	public IAnalytics Analytics;
	public IMobile Mobile;
	public IMtx Mtx;
	public IServices Services;
	public IStats Stats;

	KongregateAPI()
	{
		KongregateStandIn s = new KongregateStandIn(this);
		Analytics = s; Mobile = s; Mtx = s; Services = s; Stats = s;
	}

	/// <summary>
	/// gameId and apiKey are not read. Each call makes a new API object, so GetAPI returns the
	/// latest one. The ready event goes to whatever listener is set by the next frame, so a
	/// listener set just after this call still hears it.
	/// </summary>
	public static KongregateAPI Initialize(long gameId, string apiKey)
	{
		api = new KongregateAPI();
		StandInFrame.Later(() => { api.ready = true; api.Send("KONG_API_EVENT_READY"); });
		return api;
	}

	public static KongregateAPI GetAPI()
	{
		return api;
	}

	public bool IsReady()
	{
		return ready;
	}

	public void OnPause() { }
	public void OnResume() { }

	public void SetEventBundleListener(GameObject gameObject, Action<string, string> listener)
	{
		this.listener = listener;
	}

	internal void Send(string eventName)
	{
		if (listener != null)
			listener(eventName, "{}");
	}
}

namespace Kongregate
{
	public interface IAnalytics
	{
		void SetCommonPropsCallback(Func<Dictionary<string, object>> callback);
		void AddEvent(string name, Dictionary<string, object> fields);
		void StartPurchase(string sku, int quantity, Dictionary<string, object> fields);
		void FinishPurchase(string result, string data, Dictionary<string, object> fields, string signature = null);
	}

	public interface IMobile
	{
		void ButtonSetNativeRendering(bool native);
		void OpenKongregateWindow(string target = null);
	}

	public interface IMtx
	{
		bool HasItem(string identifier);
		void RequestUserItemList();
		void VerifyGoogleReceipt(string receiptJSON, string signature);
		string ReceiptVerificationStatus(string transactionId);
	}

	public interface IServices
	{
		string GetUsername();
	}

	public interface IStats
	{
		void Submit(string name, long value);
	}
}

namespace KongregateMobile
{
	class KongregateStandIn : IAnalytics, IMobile, IMtx, IServices, IStats
	{
		KongregateAPI api;
		Func<Dictionary<string, object>> commonProps;

		internal KongregateStandIn(KongregateAPI api)
		{
			this.api = api;
		}

		public void SetCommonPropsCallback(Func<Dictionary<string, object>> callback)
		{
			commonProps = callback;
		}

		// The event is recorded with the common properties, as the SDK sends them with each event.
		public void AddEvent(string name, Dictionary<string, object> fields)
		{
			Dictionary<string, object> all = commonProps != null ? commonProps() : new Dictionary<string, object>();
			foreach (KeyValuePair<string, object> f in fields)
				all[f.Key] = f.Value;
			StandInLog.Add("Kongregate.Analytics.AddEvent", name, all);
		}

		public void StartPurchase(string sku, int quantity, Dictionary<string, object> fields)
		{
			StandInLog.Add("Kongregate.Analytics.StartPurchase", sku, quantity, new Dictionary<string, object>(fields));
		}

		public void FinishPurchase(string result, string data, Dictionary<string, object> fields, string signature = null)
		{
			StandInLog.Add("Kongregate.Analytics.FinishPurchase", result, data, new Dictionary<string, object>(fields), signature);
		}

		public void ButtonSetNativeRendering(bool native) { }
		public void OpenKongregateWindow(string target = null)
		{
			StandInLog.Add("Kongregate.Mobile.OpenKongregateWindow", target);
		}

		public bool HasItem(string identifier)
		{
			return false;
		}

		public void RequestUserItemList() { }

		/// <summary>
		/// receiptJSON and signature are not read: the completion event always follows one frame
		/// later, and ReceiptVerificationStatus then answers by the transaction id alone.
		/// </summary>
		public void VerifyGoogleReceipt(string receiptJSON, string signature)
		{
			StandInFrame.Later(() => api.Send("KONG_API_EVENT_RECEIPT_VERIFICATION_COMPLETED"));
		}

		public string ReceiptVerificationStatus(string transactionId)
		{
			return UnityEngine.Purchasing.StandInStore.Paid(transactionId) ? "VALID" : "INVALID";
		}

		public string GetUsername()
		{
			return "Guest";
		}

		public void Submit(string name, long value)
		{
			StandInLog.Add("Kongregate.Stats.Submit", name, value);
		}
	}
}
