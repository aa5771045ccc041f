/*
 * Holds per-match lookups keyed mostly by server player ID: two-way server/client ID maps, bot
 * flags, MMID strings, corner IDs and image URLs. One shared instance is set through SetInstance
 * or by GetMapping, which reloads five of the maps from the persistent store that SetMapping wrote
 * as JSON. Image URLs stay in memory only. The dictionary getters return the live maps, so
 * callers' edits change this object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BestHTTP.JSON;
using System.Linq;

public class PlayerIDMapping {
	/// <summary>
	/// Null until SetInstance or GetMapping assigns it; GetInstance never creates one.
	/// </summary>
	private static PlayerIDMapping _instance = null;
	private Dictionary<int, int> _ServerToClientPlayerIDMap = new Dictionary<int, int>();
	private Dictionary<int, int> _ClientToServerPlayerIDMap = new Dictionary<int, int>();
	private Dictionary<int, bool> _PlayerIdentityMap = new Dictionary<int, bool>(); //Serverid to isBot
	private Dictionary<int, string> _ServerIdToMMID = new Dictionary<int, string>();
	private Dictionary<int, int> _ServerIdToCornerId = new Dictionary<int, int>();
	private Dictionary<int, string> _serverIdToImageUrl = new Dictionary<int, string>();

	public PlayerIDMapping() {
	}
	
	public static PlayerIDMapping GetInstance() {
		return _instance;
	}

	public static void SetInstance(PlayerIDMapping _playerIDMapping) {
		_instance = _playerIDMapping;
	}
	public int GetClientFromServerPlayerID(int serverPlayerID) {
		// Throws KeyNotFoundException for an unknown ID, unlike the image and corner getters,
		// which return defaults.
		return _ServerToClientPlayerIDMap[serverPlayerID];
	}

	public int GetServerFromClientPlayerID(int clientPlayerID) {
		return _ClientToServerPlayerIDMap[clientPlayerID];
	}

	/// <summary>
	/// Returns the live dictionary, not a copy.
	/// </summary>
	public Dictionary<int, int> GetServerToClientMapping() {
		return _ServerToClientPlayerIDMap;
	}

	public Dictionary<int, int> GetClientToServerMapping() {
		return _ClientToServerPlayerIDMap;
	}

	public void SetClientToServerPlayerId(int clientPlayerID, int serverPlayerID) {
		// Both maps are overwritten only by key, so moving client 1 from server 10 to server 20
		// leaves 10→1 alongside 20→1 in the server-to-client map.
		_ServerToClientPlayerIDMap[serverPlayerID] = clientPlayerID;
		_ClientToServerPlayerIDMap[clientPlayerID] = serverPlayerID;
	}

	public void SetPlayerInBotList(int ServerPlayerId, bool IsBot) {
		_PlayerIdentityMap[ServerPlayerId] = IsBot;
	}

	public void SetServerToMMID(int serverPlayerID, string mmID) {
		_ServerIdToMMID[serverPlayerID] = mmID;
	}

	public string GetServerToMMID(int serverPlayerID) {
		return _ServerIdToMMID[serverPlayerID];
	}

	public Dictionary<int, string> GetServerToMMID() {
		return _ServerIdToMMID;
	}

	public string GetImageUrlForServerId(int serverID) {
		if (_serverIdToImageUrl.ContainsKey(serverID)) {
			return _serverIdToImageUrl[serverID];
		}
		// Unknown IDs yield an empty string rather than an exception.
		return string.Empty; 
	}

	public void SetImageUrlForServerId(int serverID, string url) {
		_serverIdToImageUrl[serverID] = url;
	}
	/// <summary>
	/// A server ID with no flag counts as a bot, so this returns true by default.
	/// </summary>
	public bool GetPlayerIdentity(int ServerPlayerId) {
		if(_PlayerIdentityMap.ContainsKey(ServerPlayerId))
			return _PlayerIdentityMap[ServerPlayerId];
		else
			return true;
	}

	public Dictionary<int, bool> GetPlayerIdentityMap() {
		return _PlayerIdentityMap;
	}

	public int GetCornerIdForServerID(int serverID) {
		if (_ServerIdToCornerId.ContainsKey(serverID)) {
			return _ServerIdToCornerId[serverID];
		}
		// -1 marks a server ID with no corner assigned.
		return -1;
	}

	public void SetCornerIdForServerID(int serverID,int cornerID) {
		_ServerIdToCornerId[serverID] = cornerID;
	}

	public Dictionary<int, int> GetCornerIDForServerIDMapping() {
		return _ServerIdToCornerId;
	}

	/// <summary>
	/// Serialises five maps to JSON, each under its own persistence key; the image URL map is not
	/// saved.
	/// </summary>
	public void SetMapping() {
		string serverToClientPlayerId = Json.Encode(_ServerToClientPlayerIDMap);
		string clientToServerPlayerId = Json.Encode(_ClientToServerPlayerIDMap);
		string PlayerIdentityMap = Json.Encode(_PlayerIdentityMap);
		string ServerIdToMMID = Json.Encode(_ServerIdToMMID);
		string cornerId = Json.Encode(_ServerIdToCornerId);

		TeldaLio.PersistentDB.getInstance().Set(C.Persistence.KEY_LAST_CLIENT_TO_SERVER_MAPPING, clientToServerPlayerId, true);
		TeldaLio.PersistentDB.getInstance().Set(C.Persistence.KEY_LAST_SERVER_TO_CLIENT_MAPPING, serverToClientPlayerId, true);
		TeldaLio.PersistentDB.getInstance().Set(C.Persistence.KEY_LAST_PLAYER_IDENTITY_MAPPING, PlayerIdentityMap, true);
		TeldaLio.PersistentDB.getInstance().Set(C.Persistence.KEY_LAST_SERVER_TO_MMID, ServerIdToMMID, true);
		TeldaLio.PersistentDB.getInstance().Set(C.Persistence.KEY_LAST_SERVER_TO_CORNER_ID, cornerId, true);
	}

	public void GetMapping() {
		// The stored strings are read back with an empty-string fallback and cast to string-keyed
		// dictionaries, because JSON object keys are always strings.
		var clientToServerJson = Json.Decode(TeldaLio.PersistentDB.getInstance().Get(C.Persistence.KEY_LAST_CLIENT_TO_SERVER_MAPPING, string.Empty, true)) as Dictionary<string, object>;
		var serverToclientJson = Json.Decode(TeldaLio.PersistentDB.getInstance().Get(C.Persistence.KEY_LAST_SERVER_TO_CLIENT_MAPPING, string.Empty, true)) as Dictionary<string, object>;
		var playerIdentityJson = Json.Decode(TeldaLio.PersistentDB.getInstance().Get(C.Persistence.KEY_LAST_PLAYER_IDENTITY_MAPPING, string.Empty, true)) as Dictionary<string, object>;
		var serverToMMIDJson = Json.Decode(TeldaLio.PersistentDB.getInstance().Get(C.Persistence.KEY_LAST_SERVER_TO_MMID, string.Empty, true)) as Dictionary<string, object>;
		var serverToCornerJson = Json.Decode(TeldaLio.PersistentDB.getInstance().Get(C.Persistence.KEY_LAST_SERVER_TO_CORNER_ID, string.Empty, true)) as Dictionary<string, object>;

		// Each map is rebuilt wholesale, parsing keys back to int and converting values from
		// whatever type the decoder produced. For example, a key "3" becomes 3.
		_ClientToServerPlayerIDMap = clientToServerJson.ToDictionary(k => Convert.ToInt32(k.Key), k => Convert.ToInt32(k.Value));
		_ServerToClientPlayerIDMap = serverToclientJson.ToDictionary(k => Convert.ToInt32(k.Key), k => Convert.ToInt32(k.Value));
		_PlayerIdentityMap = playerIdentityJson.ToDictionary(k => Convert.ToInt32(k.Key), k => Convert.ToBoolean(k.Value));
		_ServerIdToMMID = serverToMMIDJson.ToDictionary(k => Convert.ToInt32(k.Key), k => Convert.ToString(k.Value));
		_ServerIdToCornerId = serverToCornerJson.ToDictionary(k => Convert.ToInt32(k.Key), k => Convert.ToInt32(k.Value));
		// Loading makes this object the shared instance, replacing any earlier one.
		_instance = this;
	}

	/// <summary>
	/// Logs only the client-to-server map.
	/// </summary>
	public void ShowMapping() {
		Debug.Log("client server mapping is:");
		foreach (KeyValuePair<int, int> entry in _ClientToServerPlayerIDMap) {
			Debug.Log("client_id:" + entry.Key + " server_id:" + entry.Value);
		}
	}
}
