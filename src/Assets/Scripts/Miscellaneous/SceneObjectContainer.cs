/*
 * Exposes scene root objects assigned in the inspector through a static Instance set in Awake;
 * Instance is null until one Awake runs, and the last one to wake wins.
 */
using UnityEngine;

public class SceneObjectContainer :  MonoBehaviour
{
    public GameObject UIRoot;
    public GameObject LevelRoot;
    public GameObject MainMenuLevelRoot;
    public GameObject Light;
    public GameObject SkyCylinder;
    public GameObject Selectors;
    public GameObject FinalShip;
    public GameObject EverLoopController;

    public static SceneObjectContainer Instance
    {
        get;
        private set;
    }

    private void Awake()
    {
        Instance = this;
    }
}
