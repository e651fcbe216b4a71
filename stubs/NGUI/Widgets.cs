// Stand-in for the NGUI widgets the scripts use. Nothing is drawn: the widgets keep what the
// scripts set (text, sprite names, colours, textures, checkmarks) for the host to print, and the
// tweens run their time and switch themselves off at the end.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public string spriteName = "";
}

public class UISlicedSprite : UISprite
{
}

public class UITexture : UIWidget
{
	public Texture2D mainTexture;
}

public class UICheckbox : MonoBehaviour
{
	public bool isChecked = true;
}

// Submitting sends OnSubmit(text) to the event receiver, or to this object without one.
public class UIInput : MonoBehaviour
{
	public string text = "";
	public GameObject eventReceiver;
	public string functionName = "OnSubmit";

	public void Submit(string value)
	{
		text = value;
		(eventReceiver != null ? eventReceiver : gameObject).SendMessage(functionName, value);
	}
}

public class UIFollowTarget : MonoBehaviour
{
	public Transform target;
}

public class UITweener : MonoBehaviour
{
	public float duration = 0.5f;
	public float factor;

	// A finished tween starts again; a running one goes on from where it is.
	public void Play(bool forward)
	{
		if (factor >= 1)
			factor = 0;
		enabled = true;
	}

	public void Reset()
	{
		factor = 0;
	}

	void Update()
	{
		factor += Time.deltaTime / duration;
		if (factor >= 1)
		{
			factor = 1;
			enabled = false;
		}
	}
}

public class TweenAlpha : UITweener
{
}

public class TweenScale : UITweener
{
}
