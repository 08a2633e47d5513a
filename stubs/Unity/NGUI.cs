// Stand-in for the NGUI widgets the game's scripts use: plain state, nothing drawn. Tweens and
// spring panels jump to their end at once.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public float alpha { get { return color.a; } set { color.a = value; } }
}

public class UILabel : UIWidget
{
	public string text = string.Empty;
}

public class UISprite : UIWidget
{
	public float fillAmount = 1f;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
	public float fillAmount = 1f;
}

public class UIButton : UIWidget { }

public class UITextList : MonoBehaviour { }

public class UIInput : MonoBehaviour
{
	public string value = string.Empty;
}

/// <summary>A script method that NGUI calls when a widget's value changes.</summary>
public class EventDelegate
{
	public MonoBehaviour target;
	public string methodName;
	public EventDelegate(MonoBehaviour target, string methodName) { this.target = target; this.methodName = methodName; }
}

public class UIValueWidget<T> : UIWidget
{
	private T current;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	/// <summary>A new value calls the On Value Change methods, as NGUI does.</summary>
	public T value
	{
		get { return current; }
		set
		{
			value = Limit(value);
			if (EqualityComparer<T>.Default.Equals(current, value)) return;
			current = value;
			foreach (EventDelegate d in onChange) Engine.Call(d.target, d.methodName);
		}
	}

	protected virtual T Limit(T value) { return value; }
}

/// <summary>Its value is kept within 0 to 1, as NGUI's.</summary>
public class UISlider : UIValueWidget<float>
{
	protected override float Limit(float value) { return Mathf.Clamp01(value); }
}

public class UIToggle : UIValueWidget<bool> { }

public class UIGrid : MonoBehaviour
{
	public bool repositionNow;
	public void Reposition() { repositionNow = false; }
}

public class UITweener : MonoBehaviour
{
	public float duration = 1f;
	public bool forward;
	public void PlayForward() { forward = true; }
	public void PlayReverse() { forward = false; }
	public void ResetToBeginning() { forward = false; }
}

public class TweenPosition : UITweener { }

public class TweenScale : UITweener { }

public class TweenRotation : UITweener { }

public class SpringPanel : MonoBehaviour
{
	public Vector3 target;
}

/// <summary>A button that shows (or hides) its target when clicked.</summary>
public class UIButtonActivate : MonoBehaviour
{
	public GameObject target;
	public bool state = true;
	void OnClick() { target.SetActive(state); }
}

/// <summary>A button that calls a method on the scripts of its target when clicked.</summary>
public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;
	void OnClick() { Engine.Send(target, functionName); }
}
