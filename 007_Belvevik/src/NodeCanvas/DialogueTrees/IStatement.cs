using UnityEngine;

namespace NodeCanvas.DialogueTrees
{
    /// Implement this to create your own Statement class.
	public interface IStatement
	{
        ///The text to be displayed
		string text{get;}

        ///Any voice over audio associated with the text
		AudioClip audio{get;}

        ///Any special meta data for the text if needed (like actions)
		string meta {get;}
	}
}
