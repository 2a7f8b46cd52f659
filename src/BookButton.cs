/*
 * Shows a book's title and description on its labels and, when clicked, asks the scene's
 * LibraryScript to display the book by title.
 */
using UnityEngine;

public class BookButton : MonoBehaviour
{
    private Book m_Book;

    public UILabel m_Title;
    public UILabel m_Description;

    private LibraryScript m_LibraryScript;

    public void InitBookButton(Book a_Book)
    {
        m_Title.text = a_Book.m_BookTitle;
        m_Description.text = a_Book.m_BookDescription;

        m_Book = a_Book;

        m_LibraryScript = FindObjectOfType(typeof(LibraryScript)) as LibraryScript;
    }

    private void OnClick()
    {
        // Stays null before InitBookButton runs or when the scene has no LibraryScript, and clicks
        // then do nothing.
        if (m_LibraryScript != null)
        {
            m_LibraryScript.DisplayBook(m_Book.m_BookTitle);
        }
    }
}
