/*
 * Shows one code-entry reward. The display name goes straight into the label, and the icon is
 * downloaded in a coroutine and shown only once a usable texture arrives. A null reward hides the
 * whole object instead.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;

public class MMCodeEntryReward : MonoBehaviour {

	#region Member Variables

	public UITexture m_IconTexture;
	public UILabel m_DescriptionLabel;

	#endregion

	public void Initialise(CodeEntryReward a_CodeEntryReward) {

		if (a_CodeEntryReward == null) {
			gameObject.SetActive(false);
			return;
		}

		// First set description label
		m_DescriptionLabel.text = a_CodeEntryReward.DisplayName;

		// Then try to load image.
		StartCoroutine(SetTexture(m_IconTexture, a_CodeEntryReward.ProperIconURL));
	}

	private IEnumerator SetTexture(UITexture a_Texture, string a_URL) {
		if (a_Texture != null && !string.IsNullOrEmpty(a_URL)) {

			// The icon stays hidden while downloading and on every failure path, so it never shows
			// an old texture.
			a_Texture.gameObject.SetActive(false);

			WWW _WWW = new WWW(a_URL);
			yield return _WWW;

			if (string.IsNullOrEmpty(_WWW.error)) {
				Texture2D _Texture2D = _WWW.texture;

				// Stop if texture is no good.
				if (_Texture2D == null || (_Texture2D.width == 8 && _Texture2D.height == 8)) {
					yield break;
				}

				// Checked again because the UITexture may be destroyed while the download is
				// pending.
				if (a_Texture != null) {
					a_Texture.mainTexture = _Texture2D;
					a_Texture.gameObject.SetActive(true);
				}
			} else {
				Debug.LogError("Error downloading texture - error was [" + _WWW.error + "] from url [" + _WWW.url + "].");
			}
		}
	}

}
