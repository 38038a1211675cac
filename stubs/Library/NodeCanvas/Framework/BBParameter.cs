// Stand-in for NodeCanvas's BBParameter (not the real library): a task parameter that is either a local value or a named blackboard variable.
using System;
using System.Reflection;

namespace NodeCanvas.Framework
{
    /// <summary>
    /// With a name, the value is read from and written to the blackboard variable of that name;
    /// without one, the parameter keeps its own value.
    /// </summary>
    [Serializable]
    public abstract class BBParameter
    {
        public string name { get; set; }

        public IBlackboard bb { get; set; }

        public bool useBlackboard
        {
            get { return !string.IsNullOrEmpty(name); }
        }

        public abstract Type varType { get; }

        /// <summary>
        /// Links every BBParameter field of the object (public or not, inherited too) to the
        /// blackboard, creating the field's parameter when it is still null.
        /// </summary>
        public static void SetBBFields(object o, IBlackboard bb)
        {
            for (Type t = o.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!typeof(BBParameter).IsAssignableFrom(field.FieldType))
                    {
                        continue;
                    }
                    BBParameter param = (BBParameter)field.GetValue(o);
                    if (param == null && !field.FieldType.IsAbstract)
                    {
                        param = (BBParameter)Activator.CreateInstance(field.FieldType);
                        field.SetValue(o, param);
                    }
                    if (param != null)
                    {
                        param.bb = bb;
                    }
                }
            }
        }
    }

    [Serializable]
    public class BBParameter<T> : BBParameter
    {
        private T _value;

        public BBParameter()
        {
        }

        public BBParameter(T value)
        {
            _value = value;
        }

        public override Type varType
        {
            get { return typeof(T); }
        }

        public T value
        {
            get
            {
                if (useBlackboard)
                {
                    return bb == null ? default(T) : bb.GetValue<T>(name);
                }
                return _value;
            }
            set
            {
                if (useBlackboard)
                {
                    if (bb != null)
                    {
                        bb.SetValue(name, value);
                    }
                    return;
                }
                _value = value;
            }
        }

        public static implicit operator T(BBParameter<T> param)
        {
            return param == null ? default(T) : param.value;
        }

        public static implicit operator BBParameter<T>(T value)
        {
            return new BBParameter<T>(value);
        }

        public override string ToString()
        {
            if (useBlackboard)
            {
                return "$" + name;
            }
            return _value == null ? "NULL" : _value.ToString();
        }
    }
}
