/*
 * Line drawing options: end caps, joins, continuous or discrete segments, fog brightness, and
 * visibility modes.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

namespace Vectrosity
{
	public enum EndCap {
		Front,
		Both,
		Mirror,
		Back,
		None
	}

	public enum Joins {
		Fill,
		Weld,
		None
	}

	public enum LineType {
		Continuous,
		Discrete
	}

	public enum Brightness {
		Fog,
		None
	}

	public enum Visibility {
		Dynamic,
		Static,
		Always,
		None
	}
}
