/// <summary>
/// Overall billing outcome: success, success with errors, or critical error.
/// </summary>
public enum UnibillState	{SUCCESS, SUCCESS_WITH_ERRORS, CRITICAL_ERROR}
