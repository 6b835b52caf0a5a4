/*
 * Wraps a struct value with a changed flag that each Value assignment sets and each ToString call
 * clears, so callers can redraw text only when needed. XmlIgnore keeps the flag out of XML output.
 */
using System.Xml.Serialization;

public abstract class ValueWrapper
{
    [XmlIgnore] public bool HasValueChangedSinceLastToString{ get; protected set; }

    public virtual string ToString(string format)
    {
        return ToString();
    }
}

public class ValueWrapper<T> : ValueWrapper where T : struct
{
    T _t = new T();

    public ValueWrapper()
    {
        HasValueChangedSinceLastToString = true;
    }

    public ValueWrapper(T t)
    {
        Value = t;
    }

    public T Value
    {
        get{ return _t; }
        set
        {
            _t = value;
            HasValueChangedSinceLastToString = true;
        }
    }

    public static implicit operator T(ValueWrapper<T> w)
    {
        return w.Value;
    }

    public override string ToString()
    {
        HasValueChangedSinceLastToString = false;
        return _t.ToString();
    }

    public override string ToString(string format)
    {
        HasValueChangedSinceLastToString = false;
        // format is a composite format, not a specifier: "{0} pts" with 5 gives "5 pts".
        return string.Format(format, _t);
    }
}
