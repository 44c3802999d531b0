// Stand-in for NGUI 2.x panels, layout, scrolling, input state and sprite animation: UIPanel, UIGrid, UIScrollBar,
// UICheckbox, UIDraggablePanel, UIDragPanelContents, UIDragObject, UICenterOnChild, SpringPanel, UICamera,
// UISpriteAnimation; and the game's UIDragObjectNoLate (a copy of UIDragObject).
using System;
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
	public Vector4 clipRange;
}

// Lays the active children out in a row, one cell apart, when started and when repositionNow is set.
public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow;

	void Start() { Reposition(); }

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	public void Reposition()
	{
		Transform t = transform;
		int x = 0;
		for (int i = 0; i < t.childCount; i++)
		{
			Transform c = t.GetChild(i);
			if (!c.gameObject.activeSelf) continue;
			c.localPosition = new Vector3(cellWidth * x++, 0f, c.localPosition.z);
		}
	}
}

public class UIScrollBar : MonoBehaviour
{
	public UISprite background;
	float mValue;
	public float scrollValue { get { return mValue; } set { mValue = Mathf.Clamp(value, 0f, 1f); } }
}

// A click toggles it; with a radioButtonRoot, checking one unchecks the other checkboxes under that root.
public class UICheckbox : MonoBehaviour
{
	bool mChecked;
	public Transform radioButtonRoot { get; set; }

	public bool isChecked
	{
		get { return mChecked; }
		set
		{
			if (radioButtonRoot != null && !value) return;
			mChecked = value;
			if (!value || radioButtonRoot == null) return;
			foreach (UICheckbox cb in radioButtonRoot.GetComponentsInChildren<UICheckbox>(true))
				if (cb != this) cb.mChecked = false;
		}
	}

	void OnClick() { if (enabled) isChecked = !isChecked; }
}

public class UIDraggablePanel : MonoBehaviour {}

public class UIDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;
}

public class UIDragObject : MonoBehaviour
{
	public void CancelMovement() {}
}

public class UIDragObjectNoLate : UIDragObject {}

public class UICenterOnChild : MonoBehaviour
{
	public SpringPanel.OnFinished onFinished;
	public GameObject centeredObject { get; private set; }
}

// Springs the object's local position to a target over game time, then calls onFinished.
public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target;
	public float strength = 10f;
	public OnFinished onFinished;

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}

	void Update()
	{
		Vector3 p = transform.localPosition;
		Vector3 d = target - p;
		float k = 1f - (float)Math.Exp(-strength * Time.deltaTime);
		p = p + d * k;
		d = target - p;
		if (Math.Abs(d.x) + Math.Abs(d.y) + Math.Abs(d.z) < 0.5f) p = target;
		transform.localPosition = p;
		if (p.x != target.x || p.y != target.y || p.z != target.z) return;
		enabled = false;
		if (onFinished != null) onFinished();
	}
}

public class UICamera : MonoBehaviour
{
	// The touch position of the current or last press; the host sets it when it delivers a press.
	public static Vector2 lastTouchPosition;
}

// No frames are drawn: a non-looping animation plays for a second of game time.
public class UISpriteAnimation : MonoBehaviour
{
	public bool loop;
	float mTime;

	public bool isPlaying { get { return loop || mTime < 1f; } }

	void Update() { mTime += Time.deltaTime; }
}
