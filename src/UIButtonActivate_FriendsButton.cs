/*
 * On click, non-guest accounts get the friends target activated; guest accounts get the
 * register-guest-account popup with default handlers and text.
 */
using UnityEngine;

public class UIButtonActivate_FriendsButton : MonoBehaviour
{
    [Header("UIButtonActivateWithGuestOption")]
    [SerializeField] private GameObject m_Target_NotGuestOption;
    private void OnClick()
    {
        if (!CorePersistent.Instance.IsGuestAccount)
        {
            NGUITools.SetActive(m_Target_NotGuestOption, true);
        }
        else
        {
            RegisterGuestAccountPopup.Instance.Open();
        }
    }
}
