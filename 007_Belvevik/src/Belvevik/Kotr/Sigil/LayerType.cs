namespace Belvevik.Kotr.Sigil
{
	/// <summary>
	/// Position of each entry in a sigil's text form, in the order SigilConfigConverter writes
	/// them: the version, then the seven layers.
	/// </summary>
	public enum LayerType
	{
		Version = 0,
		Shape,
		Pattern1,
		Pattern2,
		Icon1,
		Icon2,
		Icon3,
		Material
	}
}
