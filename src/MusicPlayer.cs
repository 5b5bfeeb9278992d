/*
 * Plays a clip loaded by name from Resources on one AudioSource.
 */
using UnityEngine;

public class MusicPlayer : MonoBehaviour {
	public AudioSource Sound;

	public void Play (string str) {
		Sound.clip = (AudioClip)Resources.Load(str, typeof(AudioClip));
		Sound.Play ();
	}
}
