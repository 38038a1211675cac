using UnityEngine;

/// <summary>
/// A settings asset with one shared instance: the asset of type T in Resources named after the
/// type, or a new instance with its default values when there is none.
/// </summary>
public abstract class ScriptableSingleton<T> : ScriptableObject where T : ScriptableObject
{
	private static T _instance;

	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = Resources.Load<T>(typeof(T).Name);
				if (_instance == null)
				{
					_instance = CreateInstance<T>();
				}
			}
			return _instance;
		}
	}
}
