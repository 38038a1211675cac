/*
 * Thread entry delegates: one parameterless and one taking an object argument.
 */
using System;

namespace LegacySystem
{
    public delegate void ThreadStart();
    public delegate void ParameterizedThreadStart(Object target);
}
