/*
 * Serializable record of a book's unlock flag, title, description and display panel.
 */
using System;

[System.Serializable]
public class Book
{
    public bool m_Unlocked = false;

    public string m_BookTitle;
    public string m_BookDescription;

    public UIPanel m_Book;
}
