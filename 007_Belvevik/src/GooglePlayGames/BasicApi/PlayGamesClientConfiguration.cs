/*
 * Declares a byte buffer transform whose bool encrypt flag selects the direction.
 */
using UnityEngine;


namespace GooglePlayGames.BasicApi
{
	public delegate byte[] BufferEncrypter(bool encrypt, byte[] data);
}
