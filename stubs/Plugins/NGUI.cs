// Stand-in for the NGUI interface kit: widgets hold their values; UICamera.Tap does what a finger tap does.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }
	public Color color = Color.white;
	public Pivot pivot = Pivot.Center;
	public int width = 100, height = 100;
	public Texture mainTexture;
}

public class UILabel : UIWidget
{
	public string text = "";
	public Font trueTypeFont;
	public FontStyle fontStyle;
	public int fontSize = 16;
}

public class UISprite : UIWidget
{
	public string spriteName;
	public float fillAmount = 1f;
}

public class UITexture : UIWidget { }

public class UISlider : MonoBehaviour { public float value = 1f; }

public class UIPanel : MonoBehaviour { public Vector4 clipRange; }

/// <summary>
/// pixelSizeAdjustment stays at 1 here; NGUI's UIRoot works it out from the screen height and its
/// scaling settings.
/// </summary>
public class UIRoot : MonoBehaviour { public float pixelSizeAdjustment = 1f; }

public class UIImageButton : MonoBehaviour { public string normalSprite, hoverSprite, pressedSprite; }

/// <summary>
/// Reset does nothing here; NGUI's restarts the animation from its first frame.
/// </summary>
public class UISpriteAnimation : MonoBehaviour { public void Reset() { } }

public class UITextList : MonoBehaviour
{
	public List<string> lines = new List<string>();
	public void Add(string text) { lines.Add(text); }
}

public class UIButton : MonoBehaviour
{
	public static UIButton current;
	public bool isEnabled = true;
}

public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	void OnClick()
	{
		// This stub sends with the default options, so a target without the method logs an error;
		// NGUI's sends without requiring a receiver.
		if (!string.IsNullOrEmpty(functionName)) (target != null ? target : gameObject).SendMessage(functionName, gameObject);
	}
}

// Toggles of one group (non-zero) under the same root act as radio buttons.
public class UIToggle : MonoBehaviour
{
	public static UIToggle current;
	public bool value;
	public int group;
	public GameObject eventReceiver;
	public string functionName;

	void OnClick()
	{
		if (group == 0 || !value) Check(!value);
	}

	public void Check(bool state)
	{
		if (state == value) return;
		value = state;
		if (state && group != 0)
			foreach (var t in transform.root.GetComponentsInChildren<UIToggle>())
				if (t != this && t.group == group) t.Check(false);
		if (string.IsNullOrEmpty(functionName)) return;
		var last = current;
		current = this;
		(eventReceiver != null ? eventReceiver : gameObject).SendMessage(functionName);
		current = last;
	}
}

public class UIInput : MonoBehaviour
{
	public delegate char OnValidate(string text, int charIndex, char addedChar);
	public OnValidate onValidate;
	public UILabel label;
	string mValue = "";

	// Text set here passes through onValidate character by character, as typing does.
	public string value
	{
		get { return mValue; }
		set
		{
			mValue = "";
			foreach (char c in value)
			{
				char k = onValidate != null ? onValidate(mValue, mValue.Length, c) : c;
				if (k != 0) mValue += k;
			}
			if (label != null) label.text = mValue;
		}
	}
}

public class UICamera : MonoBehaviour
{
	static readonly List<UICamera> list = new List<UICamera>();
	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }

	// A UI camera looks straight ahead, one unit a screen pixel, the screen's centre on its axis: the ray goes
	// in at the point to the colliders on the camera's own layer.
	public static bool Raycast(Vector3 inPos, out RaycastHit hit)
	{
		hit = new RaycastHit();
		foreach (var c in list)
			if (c != null && Physics.Raycast(c.transform.TransformPoint(new Vector3(inPos.x - Screen.width / 2f, inPos.y - Screen.height / 2f, -1000f)),
				c.transform.forward, out hit, 2000f, 1 << c.gameObject.layer)) return true;
		return false;
	}

	public static void Tap(GameObject go)
	{
		var button = go.GetComponent<UIButton>();
		if (button != null && !button.isEnabled) return;
		UIButton.current = button;
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		UIButton.current = null;
	}
}

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }
	public Style style;
	public float delay, duration = 1f;
	public GameObject eventReceiver;
	public string callWhenFinished;
	float time;

	public void PlayForward() { enabled = true; }

	public void Reset()
	{
		time = 0f;
		Sample(0f);
	}

	protected abstract void Sample(float f);

	protected void Update()
	{
		time += Time.deltaTime;
		if (time < delay) return;
		float f = duration > 0f ? (time - delay) / duration : 1f;
		if (style == Style.Loop) f %= 1f;
		else if (style == Style.PingPong) { f %= 2f; if (f > 1f) f = 2f - f; }
		else if (f >= 1f)
		{
			Sample(1f);
			enabled = false;
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished)) eventReceiver.SendMessage(callWhenFinished);
			return;
		}
		Sample(f);
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;
	protected override void Sample(float f) { transform.localPosition = Vector3.Lerp(from, to, f); }
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one, to = Vector3.one;
	protected override void Sample(float f) { transform.localScale = Vector3.Lerp(from, to, f); }
}

public class TweenColor : UITweener
{
	public Color from = Color.white, to = Color.white;
	protected override void Sample(float f)
	{
		var w = GetComponent<UIWidget>();
		if (w != null) w.color = new Color(from.r + (to.r - from.r) * f, from.g + (to.g - from.g) * f, from.b + (to.b - from.b) * f, from.a + (to.a - from.a) * f);
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f, to = 1f;
	protected override void Sample(float f)
	{
		var w = GetComponent<UIWidget>();
		if (w == null) return;
		var c = w.color;
		c.a = from + (to - from) * f;
		w.color = c;
	}
}

public static class NGUIText
{
	public static Vector2 CalculatePrintedSize(string text, Font font, int size, FontStyle style, bool encoding)
	{
		// The width is the character count times size here, unlike NGUI, which measures the font's
		// glyphs.
		return new Vector2(text.Length * size, size);
	}
}

public static class NGUITools
{
	public static float SoundVolume = 1f;

	public static string L(string key) { return AssetManager.L(key); }

	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		var go = (GameObject)Object.Instantiate(prefab);
		Helper.AddChild(parent, go);
		return go;
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		for (var t = go.transform; t != null; t = t.parent)
		{
			var c = t.GetComponent<T>();
			if (c != null) return c;
		}
		return null;
	}

	public static AudioSource PlaySound(AudioClip clip) { return PlaySound(clip, false); }

	// Each sound gets its own object; a one-shot one goes at the end of the frame, as its blank clip has no length.
	public static AudioSource PlaySound(AudioClip clip, bool loop)
	{
		if (clip == null) return null;
		var source = new GameObject("Sound").AddComponent<AudioSource>();
		source.clip = clip;
		source.loop = loop;
		source.volume = SoundVolume;
		source.Play();
		if (!loop) Object.Destroy(source.gameObject);
		return source;
	}
}
