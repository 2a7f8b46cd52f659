using UnityEngine;

/// <summary>
/// Mirrors the chat setting onto this button: the collider, the message component and every direct
/// child are switched together.
/// </summary>
public class ChatButtonHelper : MonoBehaviour
{
    private Collider btnCollider;
    private UIButtonMessage btnMessage;

    private void Awake()
    {
        this.btnCollider = this.GetComponent<Collider>();
        this.btnMessage = this.GetComponent<UIButtonMessage>();
    }

    private void Start()
    {
        //Now Change Status
        this.ChangeBtnStatus(SettingsHelper.EnableChat);
    }

    //Making the change of states of a current object (on start up) instead of waiting till an event happens
    public void ChangeBtnStatus(bool a_newStatus)
    {
        Debug.Log("<Color=Green>ChangeBtnCalled</Color>");

        if (this.btnCollider != null)
        {
            this.btnCollider.enabled = a_newStatus;
        }

        if (this.btnMessage != null)
        {
            this.btnMessage.enabled = a_newStatus;
        }

        for (int i = 0; i < this.transform.childCount; i++)
        {
            this.transform.GetChild(i).gameObject.SetActive(a_newStatus);
        }
    }

    private void OnEnable()
    {
        // Subscribed only while enabled, so a disabled button misses chat changes; the current
        // setting is applied again each time the button is enabled.
        SettingsPanel.OnChatChange += this.ChangeBtnStatus;
        this.ChangeBtnStatus(SettingsHelper.EnableChat);
    }

    private void OnDisable()
    {
        SettingsPanel.OnChatChange -= this.ChangeBtnStatus;
    }
}
