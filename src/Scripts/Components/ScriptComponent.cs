/*
 * Holds the FlowCanvas script controller attached to an entity and has no behaviour of its own.
 */
using UnityEngine;
using FlowCanvas;
using NodeCanvas.Framework;
using Pathfinding;
using ParadoxNotion.Design;

public class ScriptComponent : EntityComponentBase
{
    public ScriptComponent()
    {
    }

    public FlowScriptController FlowScriptController { get; set; }
}
