// Replacement for the AdvancedInspector editor extension: its attributes only mark members for the
// editor and do nothing at run time; UDictionary is a dictionary that can be serialized.
using System;
using System.Collections.Generic;

namespace AdvancedInspector
{
    public delegate void GenericEventHandler();

    public interface IDataChanged
    {
        event GenericEventHandler OnDataChanged;
        void DataChanged();
    }

    [Serializable]
    public class UDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AdvancedInspectorAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class InspectAttribute : Attribute
    {
        public InspectAttribute(int priority) { }
        public string MethodName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class ReadOnlyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class GroupAttribute : Attribute
    {
        public GroupAttribute(string name) { }
        public int Priority { get; set; }
        public bool Expandable { get; set; }
    }
}
