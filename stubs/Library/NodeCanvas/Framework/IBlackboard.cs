// Stand-in for NodeCanvas's IBlackboard (not the real library): named, typed variables that tasks read and write.
using System;
using System.Collections.Generic;

namespace NodeCanvas.Framework
{
    public interface IBlackboard
    {
        string name { get; }

        Dictionary<string, Variable> variables { get; }

        Variable AddVariable(string varName, Type type);

        Variable GetVariable(string varName, Type ofType = null);

        Variable<T> GetVariable<T>(string varName);

        T GetValue<T>(string varName);

        Variable SetValue(string varName, object value);
    }
}
