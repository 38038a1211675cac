/*
 * Carries positional screen arguments and optional controller data. The one-argument constructor
 * leaves Data null, which ShowUIActionTask treats as args-only.
 */
using System.Collections.Generic;
using Belvevik.StateManager.Client;

[System.Serializable]
public class UIScreenArgs
{
	public List<object> Args;
    public ControllerData Data;
    public UIScreenArgs(List<object> args) : this(args, null) { }
    public UIScreenArgs(List<object> args, ControllerData data)
    {
        Args = args;
        Data = data;
    }
}
