/*
 * Serializable holder for string-keyed scene arguments, filled by SetProvenceUpSceneArgs.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Model;
using Belvevik.StateManager.Client;

[Serializable]
public class UISceneArgs
{
	public Dictionary<string, object> Args;
	public UISceneArgs(Dictionary<string, object> args)
    {
        this.Args = args;
    }
}
