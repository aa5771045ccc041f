using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TeldaLio {
	/// <summary>
	/// The MMAadhar identity of this install: its mmid and the secret that goes with it.
	/// They are read from the PersistentDB; a new install registers with the identity service (started by the
	/// MMAadharGameObjectWrapper) and stores what it answers. Callbacks posted before then wait in a queue and run,
	/// in order, once the mmid and secret are loaded.
	/// </summary>
	public class MMAadharClient {

		private static MMAadharClient _Instance = null;

		public static string REGISTER_ENDPOINT = "mmaadhar/register";
		private static string GOOGLE_AID_KEY = "mmaadhar-google-aid";
		private static int REGISTER_TIMEOUT_MILLIS = 10 * 1000;

		private IStaticConfiguration staticConfig;
		private List<Action<string, string>> PendingCallbacks = new List<Action<string, string>> ();
		private bool IsRegistering = false;
		private bool IsGoogleAIDRequested = false;

		public string MMID { get; private set; }
		public string MMSecret { get; private set; }

		private MMAadharClient(IStaticConfiguration s) {
			staticConfig = s;
			MMID = PersistentDB.getInstance ().GetMMId ();
			MMSecret = PersistentDB.getInstance ().GetMMSecret ();
			if (IsLoaded ()) {
				MiviVo.Info ("MMAadhar: mmid ", MMID, " loaded from the persistent db");
			}
		}

		public static MMAadharClient getInstance(IStaticConfiguration s) {
			if (_Instance == null) {
				_Instance = new MMAadharClient (s);
			}
			return _Instance;
		}

		private bool IsLoaded() {
			return !string.IsNullOrEmpty (MMID) && !string.IsNullOrEmpty (MMSecret);
		}

		// Runs the callback with the mmid and secret: now if they are loaded, else once they are.
		public void PostMMIDAndSecretLoaded(Action<string, string> onLoaded) {
			if (IsLoaded ()) {
				onLoaded (MMID, MMSecret);
				return;
			}
			PendingCallbacks.Add (onLoaded);
		}

		// As PostMMIDAndSecretLoaded, but if they are not loaded within timeoutmillis the fallback runs instead
		// and the callback never does.
		public void PostMMIDAndSecretLoadedTimeboxed(string name, Action<string, string> onLoaded, Action onTimeout, int timeoutmillis) {
			if (IsLoaded ()) {
				onLoaded (MMID, MMSecret);
				return;
			}

			bool isDone = false;
			Action<string, string> callback = null;
			callback = (mmid, mmsecret) => {
				if (isDone) {
					return;
				}
				isDone = true;
				onLoaded (mmid, mmsecret);
			};
			PendingCallbacks.Add (callback);

			MonoBehaviour host = MMAadharGameObjectWrapper.Instance != null ? (MonoBehaviour)MMAadharGameObjectWrapper.Instance : GenericGameObject._Instance;
			if (host == null) {
				MiviVo.Warning ("MMAadhar: no game object to time ", name, " on, it waits for the mmid without a time box");
				return;
			}
			host.StartCoroutine (TimeBox (timeoutmillis, () => {
				if (isDone) {
					return;
				}
				isDone = true;
				PendingCallbacks.Remove (callback);
				MiviVo.Warning ("MMAadhar: mmid was not loaded within ", timeoutmillis, " ms for ", name, ", running its fallback");
				onTimeout ();
			}));
		}

		private IEnumerator TimeBox(int timeoutmillis, Action onTimeout) {
			yield return new WaitForSeconds (timeoutmillis / 1000f);
			onTimeout ();
		}

		// The Google advertising id, once the device gave it; empty until then.
		public string GetGoogleAIDIfAvailable() {
			return PersistentDB.getInstance ().Get<string> (GOOGLE_AID_KEY, string.Empty, false);
		}

		// Loads the mmid and secret: from the persistent db, else by registering this install with the identity
		// service. onFailure is told when the service could not be reached or gave no identity.
		public void LoadMMIDAndSecret(Dictionary<string, object> clientExt, Action onFailure) {
			RequestGoogleAID ();
			if (IsLoaded ()) {
				RunPendingCallbacks ();
				return;
			}
			if (IsRegistering) {
				return;
			}
			IsRegistering = true;

			Dictionary<string, object> request = new Dictionary<string, object> {
				{"game_name", PersistentDB.getInstance ().GetGameName ()},
				{"client_ext", new Dictionary<string, object> (clientExt)}
			};
			MiviVo.Info ("MMAadhar: registering this install");
			NetworkRequests.MakeRequestPOST (GetEndpoint (REGISTER_ENDPOINT), request, (response, timestamp) => {
				IsRegistering = false;
				string mmid = response != null && response.ContainsKey ("mmid") ? response ["mmid"] as string : null;
				string mmsecret = response != null && response.ContainsKey ("mmsecret") ? response ["mmsecret"] as string : null;
				if (response == null || !Convert.ToBoolean (response ["success"]) || string.IsNullOrEmpty (mmid) || string.IsNullOrEmpty (mmsecret)) {
					MiviVo.Warning ("MMAadhar: the identity service gave no mmid");
					onFailure ();
					return;
				}
				PersistentDB.getInstance ().SetMMId (mmid);
				PersistentDB.getInstance ().SetMMSecret (mmsecret);
				MMID = mmid;
				MMSecret = mmsecret;
				MiviVo.Info ("MMAadhar: registered as mmid ", mmid);
				RunPendingCallbacks ();
			}, (string message) => {
				IsRegistering = false;
				MiviVo.Warning ("MMAadhar: registering failed: ", message);
				onFailure ();
			}, REGISTER_TIMEOUT_MILLIS);
		}

		public string GetEndpoint(string path) {
			return staticConfig.getBaseUrl ().TrimEnd ('/') + "/" + path;
		}

		private void RunPendingCallbacks() {
			List<Action<string, string>> callbacks = PendingCallbacks;
			PendingCallbacks = new List<Action<string, string>> ();
			foreach (Action<string, string> callback in callbacks) {
				try {
					callback (MMID, MMSecret);
				} catch (Exception e) {
					MiviVo.Error (e);
				}
			}
		}

		private void RequestGoogleAID() {
			if (IsGoogleAIDRequested) {
				return;
			}
			IsGoogleAIDRequested = true;
			AndroidUnityBridge.getInstance ().FetchGoogleAID ((aid, message, success) => {
				if (success && !string.IsNullOrEmpty (aid)) {
					PersistentDB.getInstance ().Set<string> (GOOGLE_AID_KEY, aid, false);
				} else {
					MiviVo.Info ("MMAadhar: no google advertising id: ", message);
				}
			});
		}
	}
}
