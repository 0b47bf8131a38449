/*
 * Declares empty private nested subclasses of three NodeCanvas generic condition tasks:
 * CheckStaticCSharpEvent, CheckVariable and ListContainsElement. Each subclass is closed over one
 * concrete Unity or primitive type. Nothing here runs or holds state, because every class inherits
 * all of its behavior from its base. The only effect is that each closed generic type is named in
 * the assembly. This matters under ahead-of-time compilation, where a closed generic type reached
 * only through reflection has no code unless something names it.
 */
using UnityEngine;

namespace ParadoxNotion.Internal {
    /// <summary>
    /// The outer class has no members of its own and only groups the declarations. Since every
    /// nested class is private, no code outside it can name them. To support another type argument,
    /// add one more line that follows the same pattern and naming scheme.
    /// </summary>
    class AOTDummy {

        /// <summary>
        /// These are eight closings of CheckStaticCSharpEvent, one each for ContactPoint,
        /// ContactPoint2D, Collision, Collision2D, RaycastHit, RaycastHit2D, Space and LayerMask.
        /// Each name joins the base task's full name and the argument's full name with underscores,
        /// so it is unique per base and argument pair. The primitives bool, float and int are not
        /// closed for this base.
        /// </summary>
        class NodeCanvas_Tasks_Conditions_CheckStaticCSharpEvent_UnityEngine_ContactPoint : NodeCanvas.Tasks.Conditions.CheckStaticCSharpEvent<UnityEngine.ContactPoint>{ }
        class NodeCanvas_Tasks_Conditions_CheckStaticCSharpEvent_UnityEngine_ContactPoint2D : NodeCanvas.Tasks.Conditions.CheckStaticCSharpEvent<UnityEngine.ContactPoint2D>{ }
        class NodeCanvas_Tasks_Conditions_CheckStaticCSharpEvent_UnityEngine_Collision : NodeCanvas.Tasks.Conditions.CheckStaticCSharpEvent<UnityEngine.Collision>{ }
        class NodeCanvas_Tasks_Conditions_CheckStaticCSharpEvent_UnityEngine_Collision2D : NodeCanvas.Tasks.Conditions.CheckStaticCSharpEvent<UnityEngine.Collision2D>{ }
        class NodeCanvas_Tasks_Conditions_CheckStaticCSharpEvent_UnityEngine_RaycastHit : NodeCanvas.Tasks.Conditions.CheckStaticCSharpEvent<UnityEngine.RaycastHit>{ }
        class NodeCanvas_Tasks_Conditions_CheckStaticCSharpEvent_UnityEngine_RaycastHit2D : NodeCanvas.Tasks.Conditions.CheckStaticCSharpEvent<UnityEngine.RaycastHit2D>{ }
        class NodeCanvas_Tasks_Conditions_CheckStaticCSharpEvent_UnityEngine_Space : NodeCanvas.Tasks.Conditions.CheckStaticCSharpEvent<UnityEngine.Space>{ }
        class NodeCanvas_Tasks_Conditions_CheckStaticCSharpEvent_UnityEngine_LayerMask : NodeCanvas.Tasks.Conditions.CheckStaticCSharpEvent<UnityEngine.LayerMask>{ }
        /// <summary>
        /// CheckVariable is closed over nineteen types: bool, float and int; Vector2, Vector3,
        /// Vector4, Quaternion, Keyframe, Bounds, Color and Rect; then the same eight Unity types
        /// as the block above. Collision and Collision2D are classes, so the set is not limited to
        /// structs.
        /// </summary>
        class NodeCanvas_Tasks_Conditions_CheckVariable_System_Boolean : NodeCanvas.Tasks.Conditions.CheckVariable<bool>{ }
        class NodeCanvas_Tasks_Conditions_CheckVariable_System_Single : NodeCanvas.Tasks.Conditions.CheckVariable<float>{ }
        class NodeCanvas_Tasks_Conditions_CheckVariable_System_Int32 : NodeCanvas.Tasks.Conditions.CheckVariable<int>{ }
        class NodeCanvas_Tasks_Conditions_CheckVariable_UnityEngine_Vector2 : NodeCanvas.Tasks.Conditions.CheckVariable<UnityEngine.Vector2>{ }
        class NodeCanvas_Tasks_Conditions_CheckVariable_UnityEngine_Vector3 : NodeCanvas.Tasks.Conditions.CheckVariable<UnityEngine.Vector3>{ }
        class NodeCanvas_Tasks_Conditions_CheckVariable_UnityEngine_Vector4 : NodeCanvas.Tasks.Conditions.CheckVariable<UnityEngine.Vector4>{ }
        class NodeCanvas_Tasks_Conditions_CheckVariable_UnityEngine_Quaternion : NodeCanvas.Tasks.Conditions.CheckVariable<UnityEngine.Quaternion>{ }
        class NodeCanvas_Tasks_Conditions_CheckVariable_UnityEngine_Keyframe : NodeCanvas.Tasks.Conditions.CheckVariable<UnityEngine.Keyframe>{ }
        class NodeCanvas_Tasks_Conditions_CheckVariable_UnityEngine_Bounds : NodeCanvas.Tasks.Conditions.CheckVariable<UnityEngine.Bounds>{ }
        class NodeCanvas_Tasks_Conditions_CheckVariable_UnityEngine_Color : NodeCanvas.Tasks.Conditions.CheckVariable<UnityEngine.Color>{ }
        class NodeCanvas_Tasks_Conditions_CheckVariable_UnityEngine_Rect : NodeCanvas.Tasks.Conditions.CheckVariable<UnityEngine.Rect>{ }
        class NodeCanvas_Tasks_Conditions_CheckVariable_UnityEngine_ContactPoint : NodeCanvas.Tasks.Conditions.CheckVariable<UnityEngine.ContactPoint>{ }
        class NodeCanvas_Tasks_Conditions_CheckVariable_UnityEngine_ContactPoint2D : NodeCanvas.Tasks.Conditions.CheckVariable<UnityEngine.ContactPoint2D>{ }
        class NodeCanvas_Tasks_Conditions_CheckVariable_UnityEngine_Collision : NodeCanvas.Tasks.Conditions.CheckVariable<UnityEngine.Collision>{ }
        class NodeCanvas_Tasks_Conditions_CheckVariable_UnityEngine_Collision2D : NodeCanvas.Tasks.Conditions.CheckVariable<UnityEngine.Collision2D>{ }
        class NodeCanvas_Tasks_Conditions_CheckVariable_UnityEngine_RaycastHit : NodeCanvas.Tasks.Conditions.CheckVariable<UnityEngine.RaycastHit>{ }
        class NodeCanvas_Tasks_Conditions_CheckVariable_UnityEngine_RaycastHit2D : NodeCanvas.Tasks.Conditions.CheckVariable<UnityEngine.RaycastHit2D>{ }
        class NodeCanvas_Tasks_Conditions_CheckVariable_UnityEngine_Space : NodeCanvas.Tasks.Conditions.CheckVariable<UnityEngine.Space>{ }
        class NodeCanvas_Tasks_Conditions_CheckVariable_UnityEngine_LayerMask : NodeCanvas.Tasks.Conditions.CheckVariable<UnityEngine.LayerMask>{ }
        /// <summary>
        /// ListContainsElement repeats the nineteen arguments of the CheckVariable block in the
        /// same order. A type added to one block can be mirrored in the other by copying the line
        /// and swapping the base name.
        /// </summary>
        class NodeCanvas_Tasks_Conditions_ListContainsElement_System_Boolean : NodeCanvas.Tasks.Conditions.ListContainsElement<bool>{ }
        class NodeCanvas_Tasks_Conditions_ListContainsElement_System_Single : NodeCanvas.Tasks.Conditions.ListContainsElement<float>{ }
        class NodeCanvas_Tasks_Conditions_ListContainsElement_System_Int32 : NodeCanvas.Tasks.Conditions.ListContainsElement<int>{ }
        class NodeCanvas_Tasks_Conditions_ListContainsElement_UnityEngine_Vector2 : NodeCanvas.Tasks.Conditions.ListContainsElement<UnityEngine.Vector2>{ }
        class NodeCanvas_Tasks_Conditions_ListContainsElement_UnityEngine_Vector3 : NodeCanvas.Tasks.Conditions.ListContainsElement<UnityEngine.Vector3>{ }
        class NodeCanvas_Tasks_Conditions_ListContainsElement_UnityEngine_Vector4 : NodeCanvas.Tasks.Conditions.ListContainsElement<UnityEngine.Vector4>{ }
        class NodeCanvas_Tasks_Conditions_ListContainsElement_UnityEngine_Quaternion : NodeCanvas.Tasks.Conditions.ListContainsElement<UnityEngine.Quaternion>{ }
        class NodeCanvas_Tasks_Conditions_ListContainsElement_UnityEngine_Keyframe : NodeCanvas.Tasks.Conditions.ListContainsElement<UnityEngine.Keyframe>{ }
        class NodeCanvas_Tasks_Conditions_ListContainsElement_UnityEngine_Bounds : NodeCanvas.Tasks.Conditions.ListContainsElement<UnityEngine.Bounds>{ }
        class NodeCanvas_Tasks_Conditions_ListContainsElement_UnityEngine_Color : NodeCanvas.Tasks.Conditions.ListContainsElement<UnityEngine.Color>{ }
        class NodeCanvas_Tasks_Conditions_ListContainsElement_UnityEngine_Rect : NodeCanvas.Tasks.Conditions.ListContainsElement<UnityEngine.Rect>{ }
        class NodeCanvas_Tasks_Conditions_ListContainsElement_UnityEngine_ContactPoint : NodeCanvas.Tasks.Conditions.ListContainsElement<UnityEngine.ContactPoint>{ }
        class NodeCanvas_Tasks_Conditions_ListContainsElement_UnityEngine_ContactPoint2D : NodeCanvas.Tasks.Conditions.ListContainsElement<UnityEngine.ContactPoint2D>{ }
        class NodeCanvas_Tasks_Conditions_ListContainsElement_UnityEngine_Collision : NodeCanvas.Tasks.Conditions.ListContainsElement<UnityEngine.Collision>{ }
        class NodeCanvas_Tasks_Conditions_ListContainsElement_UnityEngine_Collision2D : NodeCanvas.Tasks.Conditions.ListContainsElement<UnityEngine.Collision2D>{ }
        class NodeCanvas_Tasks_Conditions_ListContainsElement_UnityEngine_RaycastHit : NodeCanvas.Tasks.Conditions.ListContainsElement<UnityEngine.RaycastHit>{ }
        class NodeCanvas_Tasks_Conditions_ListContainsElement_UnityEngine_RaycastHit2D : NodeCanvas.Tasks.Conditions.ListContainsElement<UnityEngine.RaycastHit2D>{ }
        class NodeCanvas_Tasks_Conditions_ListContainsElement_UnityEngine_Space : NodeCanvas.Tasks.Conditions.ListContainsElement<UnityEngine.Space>{ }
        class NodeCanvas_Tasks_Conditions_ListContainsElement_UnityEngine_LayerMask : NodeCanvas.Tasks.Conditions.ListContainsElement<UnityEngine.LayerMask>{ }
    }

}
