using System;

namespace TeldaLio
{
	/// <summary>
	/// The SDK's asset bundle loader. This build ships no asset bundles: the system variant is the default one and a
	/// scheduled download reports itself done at once.
	/// </summary>
	public static class AssetBundleManager
	{
		public static string SYSTEMVARIANTKEY = "system_variant";
		public static string SYSTEMVARIANTNAMESPACE = "asset_bundles";

		public static IStaticConfiguration StaticConfig = null;

		private static bool IsInitialized = false;

		public static void Initialize(object variantConfig)
		{
			IsInitialized = true;
			string variant = PersistentDB.getInstance().Get<string>(SYSTEMVARIANTKEY, "default", false, SYSTEMVARIANTNAMESPACE);
			MiviVo.Info("AssetBundleManager initialised with variant ", variant, ", no asset bundles to load");
		}

		public static void ScheduleTriggerBundleDownloads(Action<AssetBundleLoadOperation> onProgress)
		{
			if (!IsInitialized)
			{
				MiviVo.Warning("AssetBundleManager: bundle downloads scheduled before Initialize");
			}
			onProgress(new AssetBundleLoadOperation(true));
		}
	}
}
