// Stand-in for the NGUI 2.x UI plug-in (UISliderColors): colours a sprite along a list of colours by the slider's value.
using UnityEngine;

public class UISliderColors : MonoBehaviour
{
	public UISprite sprite;
	public Color[] colors = new Color[] { Color.red, Color.yellow, Color.green };

	UISlider mSlider;

	void Start()
	{
		mSlider = GetComponent<UISlider>();
		Update();
	}

	void Update()
	{
		if (sprite == null || colors == null || colors.Length == 0)
			return;
		if (mSlider == null)
			mSlider = GetComponent<UISlider>();
		float val = (mSlider != null ? mSlider.sliderValue : 0f) * (colors.Length - 1);
		int start = Mathf.FloorToInt(val);
		Color c = colors[0];
		if (start >= 0)
		{
			if (start + 1 < colors.Length)
				c = Color.Lerp(colors[start], colors[start + 1], val - start);
			else if (start < colors.Length)
				c = colors[start];
			else
				c = colors[colors.Length - 1];
		}
		c.a = sprite.color.a;
		sprite.color = c;
	}
}
