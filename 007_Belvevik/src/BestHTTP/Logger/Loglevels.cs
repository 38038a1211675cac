/*
 * Ordered log levels from All, value 0, to None, value 5.
 */
using System;

namespace BestHTTP.Logger
{
	public enum Loglevels
	{
		All,
        Information,
        Warning,
        Error,
        Exception,
		None
    }
};
