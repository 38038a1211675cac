using UnityEngine;

namespace NodeCanvas.DialogueTrees
{
    ///Implement this on a MonoBehaviour and on the DialogueTreeController add the instance as dialogue actor
    public interface IDialogueActor
	{
		/// <summary>
		/// Lowercase members match the names of Unity Component members, so a MonoBehaviour can
		/// implement most of them without extra code.
		/// </summary>
		string name{get;}
		Texture2D portrait {get;}
		Sprite portraitSprite {get;}
		Color dialogueColor{get;}
		Vector3 dialoguePosition {get;}
		Transform transform {get;}
		string speech{get;set;}
	}
}
