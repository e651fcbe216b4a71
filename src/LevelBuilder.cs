using UnityEngine;

//Builds the scenery of the loaded level from its prefab "Levels/<level name>"
public static class LevelBuilder
{
	public static void Load()
	{
		Object level = Resources.Load("Levels/" + Application.loadedLevelName);
		if (level != null)
			Object.Instantiate(level, Vector3.zero, Quaternion.identity);
	}
}
