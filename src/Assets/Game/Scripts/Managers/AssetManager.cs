/*
 * Loads prefabs from Resources at the path assetType + assetId and caches them under assetId
 * alone. The type passed on an id's first request decides what later calls return, and a failed
 * load is cached as null.
 */
using UnityEngine;
using System.Collections.Generic;


public class AssetManager : ManagerBase {

    private Dictionary<string, GameObject> prefabHash;


    public AssetManager() {
        prefabHash = new Dictionary<string, GameObject>();
    }

    public GameObject GetPrefab(string assetType, string assetId) {
        GameObject gameObject = null;
        if (prefabHash.ContainsKey(assetId)) {
            gameObject = prefabHash[assetId];
        } else {
            gameObject = Resources.Load<GameObject>(assetType + assetId);
            prefabHash.Add(assetId, gameObject);
        }
        return gameObject;
    }
}
