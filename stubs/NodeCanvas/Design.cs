// Stand-in for ParadoxNotion.Design (ParadoxNotion NodeCanvas/FlowCanvas): the editor attributes on tasks and nodes; Name also names a node.
using System;

namespace ParadoxNotion.Design
{
    [AttributeUsage(AttributeTargets.Class)]
    public class CategoryAttribute : Attribute { public readonly string category; public CategoryAttribute(string category) { this.category = category; } }

    [AttributeUsage(AttributeTargets.Class)]
    public class DescriptionAttribute : Attribute { public readonly string description; public DescriptionAttribute(string description) { this.description = description; } }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field)]
    public class NameAttribute : Attribute { public readonly string name; public NameAttribute(string name) { this.name = name; } }

    [AttributeUsage(AttributeTargets.Class)]
    public class IconAttribute : Attribute { public readonly string iconName; public IconAttribute(string iconName) { this.iconName = iconName; } }

    [AttributeUsage(AttributeTargets.Class)]
    public class ColorAttribute : Attribute { public readonly string hexColor; public ColorAttribute(string hexColor) { this.hexColor = hexColor; } }
}
