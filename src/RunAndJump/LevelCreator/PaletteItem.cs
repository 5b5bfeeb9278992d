/*
 * Empty component in the RunAndJump.LevelCreator namespace, with no fields or behaviour of its
 * own.
 */
using UnityEngine;





namespace RunAndJump.LevelCreator

{
	public class PaletteItem : MonoBehaviour 

	{

	}

}
