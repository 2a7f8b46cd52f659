/*
 * Fills a scrolling grid with one spawned item per word, then waits for an item to report a click.
 * The chosen text is stored, the one-shot OnSelected handlers run, and the list hides itself.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BetterPopupList : MonoBehaviour
{
  public event Action OnSelected;
  public UIDraggablePanel m_Draggable;
  public UIGrid m_Grid;
  public BetterPopupListItem m_PrefabToSpawn;
  protected List<BetterPopupListItem> m_Spawns;

  public bool m_SomethingChosen;
  public string m_ChosenText;

  public void Setup(string[] a_Words)
  {
    // Items from an earlier Setup are destroyed first, so a repeated call replaces the rows
    // instead of adding to them.
    if (m_Spawns != null && m_Spawns.Count > 0)
    {
      for (int i = 0; i < m_Spawns.Count; ++i)
      {
        DestroyImmediate(m_Spawns[i].gameObject);
      }
    }

    m_Spawns = new List<BetterPopupListItem>();
    foreach (string str in a_Words)
    {
      BetterPopupListItem temp = Instantiate(m_PrefabToSpawn) as BetterPopupListItem;
      temp.transform.parent = m_Grid.transform;
      temp.transform.localPosition = Vector3.zero;
      temp.transform.localScale = Vector3.one;
      temp.Initialise(this, str);
      m_Spawns.Add(temp);
    }
    m_ChosenText = string.Empty;
    m_SomethingChosen = false;
    gameObject.SetActive(true);
    this.m_Grid.Reposition();
    this.m_Draggable.ResetPosition();
  }

  public void ItemSelected(string a_Text)
  {
    // The text is stored before the handlers run so they can read it; m_SomethingChosen turns true
    // only after they return.
    m_ChosenText = a_Text;
    if (OnSelected != null)
    {
      OnSelected();
      // Handlers are dropped after one firing, and ClosePopup drops them too, so callers must
      // subscribe again for each showing.
      OnSelected = null;
    }
    m_SomethingChosen = true;
    gameObject.SetActive(false);
  }

  public void ClosePopup()
  {
    OnSelected = null;
    gameObject.SetActive(false);
  }
}
