using System;
using System.Collections.Generic;
using UnityEngine;

namespace TeldaLio {
	/// <summary>
	/// The MMAadhar SDK's game object: holds the build's static and analytics configuration, starts loading the
	/// install's mmid and secret when it is added (retrying while the identity service cannot be reached), and
	/// keeps the device profile ("client_ext") that is sent to the service with the identity.
	/// </summary>
	public class MMAadharGameObjectWrapper : MonoBehaviour {

		public static MMAadharGameObjectWrapper Instance = null;
		public static IStaticConfiguration staticConfig = null;
		public static IAnalyticsConfig analyticsConfig = null;

		public static string CLIENT_EXT_ENDPOINT = "mmaadhar/client_ext";
		private static float RETRY_SECONDS = 5f;

		private Dictionary<string, object> ClientExt = new Dictionary<string, object> ();

		public static void SetConfiguration(IStaticConfiguration s) {
			staticConfig = s;
		}

		public static void SetAnalyticsConfiguration(IAnalyticsConfig a) {
			analyticsConfig = a;
		}

		void Awake() {
			if (Instance != null && Instance != this) {
				MiviVo.Info ("Another instance of MMAadharGameObjectWrapper exists, disabling myself");
				this.enabled = false;
				return;
			}
			Instance = this;

			if (staticConfig == null) {
				MiviVo.Error ("Please set the MMAadhar static configuration before adding the MMAadharGameObjectWrapper");
				return;
			}
			ClientExt ["bundle_identifier"] = Application.identifier;
			ClientExt ["bundle_version"] = Application.version;
			ClientExt ["platform"] = Application.platform.ToString ();
			LoadMMIDAndSecret ();
		}

		private void LoadMMIDAndSecret() {
			MMAadharClient.getInstance (staticConfig).LoadMMIDAndSecret (ClientExt, () => {
				MiviVo.Info ("MMAadhar: retrying in ", RETRY_SECONDS, " seconds");
				Invoke ("LoadMMIDAndSecret", RETRY_SECONDS);
			});
		}

		// Adds a key to the device profile and sends it to the identity service once the mmid is loaded.
		public void AppendToClientExt(string key, string value) {
			ClientExt [key] = value;
			MMAadharClient client = MMAadharClient.getInstance (staticConfig);
			client.PostMMIDAndSecretLoaded ((mmid, mmsecret) => {
				Dictionary<string, object> request = new Dictionary<string, object> {
					{"mmid", mmid},
					{"mmsecret", mmsecret},
					{"client_ext", new Dictionary<string, object> { {key, value} }}
				};
				NetworkRequests.MakeRequestPOST (client.GetEndpoint (CLIENT_EXT_ENDPOINT), request, (response, timestamp) => {
					if (Convert.ToBoolean (response ["success"])) {
						MiviVo.Info ("MMAadhar: client_ext ", key, " recorded");
					} else {
						MiviVo.Warning ("MMAadhar: client_ext ", key, " was not recorded");
					}
				}, (string message) => {
					MiviVo.Warning ("MMAadhar: sending client_ext ", key, " failed: ", message);
				}, 5000);
			});
		}
	}
}
