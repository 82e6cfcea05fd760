// Stand-in for the maker's service wrappers (ads, remote ad settings, store pages, rating, sharing, Game
// Center sign-in): no such services here, so each call writes one log line and does nothing more.
using System;
using System.Linq;
using UnityEngine;

namespace engine.Ad
{
	public enum AdAlign
	{
		Top, Bottom
	}

	public static class AdManager
	{
		static void Log(string call, params object[] args) => Debug.Log("AdManager." + call + "(" + string.Join(", ", args.Select(a => a ?? "null")) + ")");

		public static void ShowBanner(AdAlign align, string key) => Log("ShowBanner", align, key);
		public static void HideBanner() => Log("HideBanner");
		public static void ShowNativeExpressAdView(AdAlign align, string key) => Log("ShowNativeExpressAdView", align, key);
		public static void HideNativeBanner() => Log("HideNativeBanner");
		public static void ShowDialog(string key, Action callback) => Log("ShowDialog", key, callback);
		public static void ShowOwnerAdDialog(string key, Action callback) => Log("ShowOwnerAdDialog", key, callback);
		public static void CancelShowIndexOnceDialogNotification() => Log("CancelShowIndexOnceDialogNotification");
		public static void CancelShowOwnerAdDialog() => Log("CancelShowOwnerAdDialog");
		public static bool IsLoadedRewardedVideo() => true;

		// The video counts as watched to the end at once.
		public static void ShowRewardedVideo(Action callback)
		{
			Log("ShowRewardedVideo");
			callback?.Invoke();
		}
	}

	public class Param
	{
		public static Param inst = new Param();

		public bool RandAdParams(string key) => true;
	}
}

namespace engine.utils
{
	public static class AppConfig
	{
		public static void ShowRateDialog() => Debug.Log("AppConfig.ShowRateDialog");
		public static void Ding() => Debug.Log("AppConfig.Ding");
		public static void ShowAllApp() => Debug.Log("AppConfig.ShowAllApp");
		public static void ShareApp(string text, string image) => Debug.Log("AppConfig.ShareApp: " + text);
	}

	public class GameCenterManager
	{
		static GameCenterManager inst = new GameCenterManager();

		public static GameCenterManager GetInstance() => inst;

		public void Start() => Debug.Log("GameCenterManager.Start");
	}
}
