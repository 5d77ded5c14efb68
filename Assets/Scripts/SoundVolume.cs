/*
 * Serializable BGM, voice and SE volumes plus a mute flag; Init restores full volume, unmuted.
 */
using UnityEngine;
using System;
[Serializable]
public class SoundVolume {
	public float BGM = 1f;
	public float Voice = 1f;
	public float SE = 1f;
	public bool Mute = false;

	public void Init() {
		BGM = 1f;
		Voice = 1f;
		SE = 1f;
		Mute = false;
	}
}
