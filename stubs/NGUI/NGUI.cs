// Stand-in for the NGUI members the scripts call: widgets that keep their text, sprite and value,
// UIButtonMessage (a touch sends its function to a target) and TweenTransform (a move between two
// transforms that reports when it is done).
using UnityEngine;

public static class NGUITools
{
	public static float soundVolume = 1;

	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject obj = (GameObject)Object.Instantiate(prefab);
		obj.transform.parent = parent.transform;
		obj.transform.localPosition = new Vector3(0, 0, 0);
		obj.transform.localScale = new Vector3(1, 1, 1);
		return obj;
	}
}

public static class Localization
{
	public static string language = "English";
}

public class UIWidget : MonoBehaviour
{
}

public class UILabel : UIWidget
{
	public string text = string.Empty;
}

public class UISprite : UIWidget
{
	public string spriteName;
}

public class UISlider : MonoBehaviour
{
	public float value;
}

public class UILocalize : MonoBehaviour
{
	public string key;
}

public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,
		OnPress,
	}

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;

	void OnClick()
	{
		if (trigger == Trigger.OnClick)
			Send();
	}

	void OnPress(bool isPressed)
	{
		if (isPressed && trigger == Trigger.OnPress)
			Send();
	}

	void Send()
	{
		if (enabled && !string.IsNullOrEmpty(functionName))
			(target == null ? gameObject : target).SendMessage(functionName, gameObject);
	}
}

public class TweenTransform : MonoBehaviour
{
	public Transform from;
	public Transform to;
	public float duration = 1;
	public GameObject eventReceiver;
	public string callWhenFinished;
	public bool ignoreTimeScale = true;

	float m_fFactor;

	void Update()
	{
		if (from == null || to == null)
			return;
		m_fFactor += (ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime) / duration;
		if (m_fFactor > 1)
			m_fFactor = 1;
		transform.position = from.position * (1 - m_fFactor) + to.position * m_fFactor;
		if (m_fFactor < 1)
			return;
		enabled = false;
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			eventReceiver.SendMessage(callWhenFinished, this);
	}
}
