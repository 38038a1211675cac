// Stand-in for NodeCanvas's Variable (not the real library): a named blackboard value that can be bound to a component property.
using System;
using System.Reflection;
using UnityEngine;

namespace NodeCanvas.Framework
{
    [Serializable]
    public abstract class Variable
    {
        public string name { get; set; }

        public abstract Type varType { get; }

        public abstract object value { get; set; }

        public bool isPropertyBound { get; protected set; }

        /// <summary>
        /// From now on the value is read from (and written to, when the property has a setter) the
        /// property on the target's component of the property's declaring type.
        /// </summary>
        public abstract void BindProperty(PropertyInfo prop, GameObject target);

        public override string ToString()
        {
            return name;
        }
    }

    [Serializable]
    public class Variable<T> : Variable
    {
        private T _value;
        private Func<T> _getter;
        private Action<T> _setter;

        public override Type varType
        {
            get { return typeof(T); }
        }

        public override object value
        {
            get { return GetValue(); }
            set { SetValue((T)value); }
        }

        public T GetValue()
        {
            return _getter != null ? _getter() : _value;
        }

        public void SetValue(T newValue)
        {
            if (_setter != null)
            {
                _setter(newValue);
                return;
            }
            if (isPropertyBound)
            {
                Debug.LogError("Variable '" + name + "' is bound to a read-only property");
                return;
            }
            _value = newValue;
        }

        public override void BindProperty(PropertyInfo prop, GameObject target)
        {
            if (prop == null || target == null)
            {
                return;
            }
            Component component = target.GetComponent(prop.DeclaringType);
            if (component == null)
            {
                Debug.LogError("Variable '" + name + "' can't bind: no " + prop.DeclaringType.Name + " on " + target.name);
                return;
            }
            isPropertyBound = true;
            _getter = prop.CanRead ? (() => (T)prop.GetValue(component, null)) : (Func<T>)null;
            _setter = prop.CanWrite ? (v => prop.SetValue(component, v, null)) : (Action<T>)null;
        }
    }
}
