/*
 * Wraps Instantiate and Resources.Load so that each distinct object or resource name passed
 * through is recorded once, in call order, in the static list bla. LogToFile writes that list out
 * one name per line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;


public class ResourceLogger
{
	public static List<string> bla = new List<string>();

	static public UnityEngine.Object Instantiate(UnityEngine.Object clone)
	{
		if (!bla.Contains(clone.name))
		{
			bla.Add(clone.name);
		}
		return UnityEngine.Object.Instantiate(clone);
	}


    static public UnityEngine.Object ResourceLoad(string resource)
	{
		if (!bla.Contains(resource))
		{
			bla.Add(resource);
		}
		return UnityEngine.Resources.Load(resource);
	}

    static public UnityEngine.Object ResourceLoad(string resource, Type type)
	{
		if (!bla.Contains(resource))
		{
			bla.Add(resource);
		}
		return UnityEngine.Resources.Load(resource, type);
	}

	public static void LogToFile()
	{
		// The file path is relative, so the file lands in the process working directory.
		StreamWriter sw = new StreamWriter("resouced loaded");
		foreach (string s in bla)
		{
			sw.WriteLine(s);
		}
		sw.Close();
	}
}
