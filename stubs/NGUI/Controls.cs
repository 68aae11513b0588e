// Stand-in for the UI toolkit's (NGUI) controls and containers: UISlider, UICheckbox, UIImageButton,
// UIRoot, UIPanel, UIDraggablePanel, UIDraggableCamera, SpringPanel and UICamera's touch state.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";
	[SerializeField] float rawValue = 1f;

	// Setting a new value tells eventReceiver (this object when unset) through functionName.
	public float sliderValue
	{
		get { return rawValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == rawValue) return;
			rawValue = v;
			GameObject target = eventReceiver != null ? eventReceiver : gameObject;
			if (!string.IsNullOrEmpty(functionName)) target.SendMessage(functionName, v, SendMessageOptions.DontRequireReceiver);
		}
	}
}

public class UICheckbox : MonoBehaviour
{
	public bool isChecked = true;
}

public class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string disabledSprite;
	[SerializeField] bool enabledState = true;

	// A disabled button shows disabledSprite and its collider takes no touches.
	public bool isEnabled
	{
		get { return enabledState; }
		set
		{
			enabledState = value;
			Collider c = (Collider)GetComponent(typeof(Collider));
			if (c != null) c.enabled = value;
			if (target != null) target.spriteName = value ? normalSprite : disabledSprite;
		}
	}
}

public class UIRoot : MonoBehaviour
{
	public enum Scaling { PixelPerfect, FixedSize, Flexible }
	public Scaling scalingStyle = Scaling.PixelPerfect;
}

public class UIPanel : MonoBehaviour
{
	public Vector4 clipRange;
}

public class UIDraggablePanel : MonoBehaviour { }

public class UIDraggableCamera : MonoBehaviour { }

public class SpringPanel : MonoBehaviour { }

public class UICamera : MonoBehaviour
{
	public enum ClickNotification { None, Always, BasedOnDelta }

	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 delta;
		public ClickNotification clickNotification = ClickNotification.Always;
	}

	// The touch being handled; the host sets its fields before sending a touch event.
	public static MouseOrTouch currentTouch = new MouseOrTouch();
}
