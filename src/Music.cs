/*
 * Mutes this object's AudioSource to match OffworldData.playAudio at start and on each toggle.
 */
using UnityEngine;
using Offworld;

public class Music : MonoBehaviour
{
	void Start()
	{
		audio.mute = !OffworldData.playAudio;
	}

	public void ChangeMusicState()
	{
		OffworldData.playAudio = !OffworldData.playAudio;
		audio.mute = !OffworldData.playAudio;
	}
}
