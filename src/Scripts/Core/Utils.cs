using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public static class Utils
{
    #region Constants

    private const float DEFAULT_VECTOR_TOLERANCE = 0.001f;

    #endregion

    #region GameObjects

    // Breadth-first search of the descendants of parent (active or not), so a direct child wins over a deeper namesake.
    public static GameObject FindGameObject(GameObject parent, string name)
    {
        if (parent == null)
        {
            return null;
        }

        Queue<Transform> queue = new Queue<Transform>();
        queue.Enqueue(parent.transform);
        while (queue.Count > 0)
        {
            Transform current = queue.Dequeue();
            for (int i = 0; i < current.childCount; i++)
            {
                Transform child = current.GetChild(i);
                if (child.gameObject.name == name)
                {
                    return child.gameObject;
                }
                queue.Enqueue(child);
            }
        }

        return null;
    }

    public static void SetScreenPosFromWorldPos(GameObject uiGO, GameObject screenRootGO, Vector3 worldPos, Vector2 offset = default(Vector2))
    {
        Camera camera = Camera.main;
        if (uiGO == null || camera == null)
        {
            return;
        }

        // the offset is in canvas units: scale it as the canvas root is scaled to the screen
        Vector3 scale = screenRootGO != null ? screenRootGO.transform.lossyScale : Vector3.one;
        Vector3 screenPos = camera.WorldToScreenPoint(worldPos);
        uiGO.transform.position = new Vector3(screenPos.x + offset.x * scale.x, screenPos.y + offset.y * scale.y, uiGO.transform.position.z);
    }

    #endregion

    #region Entities

    // The entity leaves the entity list of its current team and joins the list of teamId's team.
    public static void SwitchToTeam(TeamID teamId, Entity entity)
    {
        if (entity == null)
        {
            return;
        }

        TeamManager teamManager = Context.Me.TeamManager;
        teamManager.GetTeam(entity.TeamId).EntityList.Remove(entity);

        entity.SetTeamId(teamId);

        EntityTeam team = teamManager.GetTeam(teamId);
        if (!team.EntityList.Contains(entity))
        {
            team.EntityList.Add(entity);
        }
    }

    public static void PlayVFX(string vfxId, Vector3 position)
    {
        PlayVFX(vfxId, position, Quaternion.identity, null);
    }

    public static void PlayVFX(string vfxId, Vector3 position, Quaternion rotation, Transform parent = null)
    {
        Entity vfxEntity = EntityFactory.CreateEntity(vfxId, EntityType.VFX, TeamID.Neutral, position, rotation);

        // pooled effects may come back from a previous parent: always (re)parent, keeping the world pose
        vfxEntity.Transform.SetParent(parent, true);
    }

    #endregion

    #region Math

    public static bool IsEqual(float a, float b, float tolerance)
    {
        return Mathf.Abs(a - b) <= tolerance;
    }

    public static bool IsEqual(Vector3 a, Vector3 b, float tolerance = DEFAULT_VECTOR_TOLERANCE)
    {
        return (a - b).sqrMagnitude <= tolerance * tolerance;
    }

    public static bool HasReachedTarget(Vector3 position, Vector3 target, float sqrDistance)
    {
        return (position - target).sqrMagnitude <= sqrDistance;
    }

    #endregion

    #region Platform & Input

    public static bool IsMobilePlatform()
    {
        if (Application.isEditor)
        {
            return Constants.EMULATE_MOBILE_ON_EDITOR;
        }

        return Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android;
    }

    public static bool IsNonMobilePlatform()
    {
        return !IsMobilePlatform();
    }

    // Mouse and keyboard are there in the editor even when it emulates a mobile device.
    public static bool IsEditorOrNonMobilePlatform()
    {
        return Application.isEditor || IsNonMobilePlatform();
    }

    // True while the mouse or a touch is over a UI element, so the tap is not also a tap on the world.
    public static bool IsMouseOverButton()
    {
        EventSystem eventSystem = EventSystem.current;
        if (eventSystem == null)
        {
            return false;
        }

        if (eventSystem.IsPointerOverGameObject())
        {
            return true;
        }

        for (int i = 0; i < Input.touchCount; i++)
        {
            if (eventSystem.IsPointerOverGameObject(Input.GetTouch(i).fingerId))
            {
                return true;
            }
        }

        return false;
    }

    #endregion

    #region Save Tags

    // Easy Save 2 path of a preference kept across runs: "prefs.sav?tag=key".
    public static string GetPrefTag(string key)
    {
        return string.Format("{0}?tag={1}", Constants.SAVE_PREFS_FILE_NAME, key);
    }

    public static string GetUnlockFreeVersionTag(string key)
    {
        return string.Format("{0}?tag={1}", Constants.UNLOCK_FREE_VERSION_FILE_NAME, key);
    }

    #endregion
}
