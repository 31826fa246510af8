// Stand-in for Unity's UnityEngine.UI: the state of the UI components the scripts use; nothing is drawn or laid out.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
		public Color color = new Color(1f, 1f, 1f, 1f);
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
	}

	public class Text : Graphic
	{
		string m_Text = string.Empty;
		public string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
		public int fontSize = 14;
		public float lineSpacing = 1f;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		float m_FillAmount = 1f;
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
	}

	public class Selectable : MonoBehaviour
	{
		// The object Select() last picked; Unity keeps this in the EventSystem.
		public static Selectable currentSelected { get; private set; }
		public bool interactable = true;
		public void Select() { currentSelected = this; }
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class InputField : Selectable
	{
		public class OnChangeEvent : UnityEvent<string> { }
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		string m_Text = string.Empty;
		public string text
		{
			get { return m_Text; }
			set
			{
				value = value ?? string.Empty;
				if (m_Text == value) return;
				m_Text = value;
				onValueChanged.Invoke(m_Text);
			}
		}
	}

	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		/// <summary>
		/// Plain fields: changing a bound does not re-clamp value, unlike Unity's properties, which
		/// do.
		/// </summary>
		public float minValue = 0f;
		public float maxValue = 1f;
		float m_Value;
		public float value
		{
			get { return m_Value; }
			set
			{
				value = Mathf.Clamp(value, minValue, maxValue);
				if (m_Value == value) return;
				m_Value = value;
				onValueChanged.Invoke(m_Value);
			}
		}
	}

	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		bool m_IsOn;
		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value) return;
				m_IsOn = value;
				onValueChanged.Invoke(m_IsOn);
			}
		}
	}

	public class ScrollRect : MonoBehaviour
	{
		public RectTransform content;
		float m_VerticalNormalizedPosition = 1f;
		public float verticalNormalizedPosition { get { return m_VerticalNormalizedPosition; } set { m_VerticalNormalizedPosition = Mathf.Clamp01(value); } }
	}

	public class Shadow : MonoBehaviour
	{
		public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
	}

	public class Outline : Shadow { }

	// Layout is not computed here: no sizes or positions depend on it, so these calls change nothing.
	public class VerticalLayoutGroup : MonoBehaviour
	{
		public void CalculateLayoutInputVertical() { }
	}

	public class ContentSizeFitter : MonoBehaviour
	{
		public void SetLayoutVertical() { }
	}

	public static class LayoutRebuilder
	{
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
	}
}
