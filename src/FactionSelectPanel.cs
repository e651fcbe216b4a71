/*
 * Logs a fixed message when OnFactionSelectPanel is called; Start and Update are empty.
 */
using UnityEngine;

using Offworld;

public class FactionSelectPanel : MonoBehaviour 
{
	    
	void Start () 
	{
	}

	public void OnFactionSelectPanel()
	{
		Debug.Log ("Faction Selected yaw");
	}

	void Update () 
	{
	}
}
