// Stand-in for ParadoxNotion's design attributes (not the real library): editor metadata for tasks and their fields.
using System;

namespace ParadoxNotion.Design
{
    /// <summary>
    /// Menu category a task is listed under.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class CategoryAttribute : Attribute
    {
        public readonly string category;

        public CategoryAttribute(string category)
        {
            this.category = category;
        }
    }

    /// <summary>
    /// Text shown for a task.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DescriptionAttribute : Attribute
    {
        public readonly string description;

        public DescriptionAttribute(string description)
        {
            this.description = description;
        }
    }

    /// <summary>
    /// The BBParameter field may only name a blackboard variable, not hold a value of its own.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class BlackboardOnlyAttribute : Attribute
    {
    }
}
