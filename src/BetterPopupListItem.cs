/*
 * One row of the popup list: NGUI hover toggles its highlight, and a click sends the label's
 * displayed text back to the owning list as the choice.
 */
using UnityEngine;

public class BetterPopupListItem : MonoBehaviour
{
  protected BetterPopupList m_List;
  public UILabel m_MainLabel;
  public GameObject m_Highlight;

  public void Initialise(BetterPopupList a_List, string a_Word)
  {
    m_List = a_List;
    m_MainLabel.text = a_Word;
    gameObject.SetActive(true);
  }

  private void OnHover(bool isOver)
  {
    m_Highlight.SetActive(isOver);
  }

  private void OnClick()
  {
    m_List.ItemSelected(m_MainLabel.text);
  }

}
