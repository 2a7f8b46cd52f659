using UnityEngine;
using System.Collections;

public class NotificationBox : MonoBehaviour 
{
	public UITexture m_UITexture;
	public UISprite m_IconFrame;
	public UILabel m_Text;
	
	public const float m_DefaultSize = 63f;
	
	public float m_TextMidVal;
	public float m_TextRightVal = 58f;
	
	public void SetSprite(Texture a_Texture, string a_Message)
	{
		// hack to remove flash!
		m_UITexture.gameObject.SetActive(false);
		StartCoroutine(SetTextureActiveDelayed());
		
		// set texture
		m_UITexture.mainTexture = a_Texture;
		// set the scales
		m_UITexture.transform.localScale = new Vector3(m_DefaultSize, m_DefaultSize, 1f);
		// show the border
		m_IconFrame.gameObject.SetActive(true);
		
		// move the text to the right more
		
		Vector3 pos = m_Text.transform.localPosition;
		pos.x = m_TextRightVal;
		m_Text.transform.localPosition = pos;
		
		// set the text
		m_Text.text = a_Message;
		
		// Wrap width is fixed at 300 while an icon is shown.
		if(m_Text.lineWidth != 300)
		{
			m_Text.lineWidth = 300;
		}
	}
	
	private IEnumerator SetTextureActiveDelayed()
	{
		yield return null;
		
		m_UITexture.gameObject.SetActive(true);
	}
	
	public void SetNoIcon(string a_Message)
	{
		m_UITexture.gameObject.SetActive(false);
		m_IconFrame.gameObject.SetActive(false);
		
		// set the text
		m_Text.text = a_Message;
		
		// change the alignment of the text
		
		Vector3 pos = m_Text.transform.localPosition;
		pos.x = m_TextMidVal;
		m_Text.transform.localPosition = pos;
	}
}
