// Stand-in for NodeCanvas's Blackboard component (not the real library): named, typed variables kept on a GameObject.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NodeCanvas.Framework
{
    public class Blackboard : MonoBehaviour, IBlackboard
    {
        private readonly Dictionary<string, Variable> _variables = new Dictionary<string, Variable>();

        string IBlackboard.name
        {
            get { return name; }
        }

        public Dictionary<string, Variable> variables
        {
            get { return _variables; }
        }

        /// <summary>
        /// Returns the existing variable when one of that name and a compatible type is already
        /// there; a name taken by another type is an error and gives null.
        /// </summary>
        public Variable AddVariable(string varName, Type type)
        {
            Variable existing;
            if (_variables.TryGetValue(varName, out existing))
            {
                if (type.IsAssignableFrom(existing.varType))
                {
                    return existing;
                }
                Debug.LogError(string.Format("<b>Blackboard:</b> Variable '{0}' already exists as {1}, not {2}", varName, existing.varType.Name, type.Name));
                return null;
            }

            Variable variable = (Variable)Activator.CreateInstance(typeof(Variable<>).MakeGenericType(type));
            variable.name = varName;
            _variables[varName] = variable;
            return variable;
        }

        public Variable GetVariable(string varName, Type ofType = null)
        {
            Variable variable;
            if (_variables.TryGetValue(varName, out variable) && (ofType == null || ofType.IsAssignableFrom(variable.varType)))
            {
                return variable;
            }
            return null;
        }

        public Variable<T> GetVariable<T>(string varName)
        {
            Variable variable;
            _variables.TryGetValue(varName, out variable);
            return variable as Variable<T>;
        }

        /// <summary>
        /// Default of T when there is no such variable or its value is not a T.
        /// </summary>
        public T GetValue<T>(string varName)
        {
            Variable variable;
            if (!_variables.TryGetValue(varName, out variable))
            {
                return default(T);
            }
            object value = variable.value;
            return value is T ? (T)value : default(T);
        }

        /// <summary>
        /// A new name adds a variable of the value's type (object for null). An existing variable
        /// only takes values of its own type; anything else is an error and gives null.
        /// </summary>
        public Variable SetValue(string varName, object value)
        {
            Variable variable;
            if (!_variables.TryGetValue(varName, out variable))
            {
                variable = AddVariable(varName, value == null ? typeof(object) : value.GetType());
                variable.value = value;
                return variable;
            }

            bool fits = value == null
                ? !variable.varType.IsValueType || Nullable.GetUnderlyingType(variable.varType) != null
                : variable.varType.IsInstanceOfType(value);
            if (!fits)
            {
                Debug.LogError(string.Format("<b>Blackboard:</b> Can't set variable '{0}' of type {1} to a value of type {2}", varName, variable.varType.Name, value == null ? "null" : value.GetType().Name));
                return null;
            }
            variable.value = value;
            return variable;
        }
    }
}
