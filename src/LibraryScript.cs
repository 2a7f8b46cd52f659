/*
 * Spawns a grid button for each unlocked book and maps each book's title to its panel. The
 * dictionary both finds the panel to show and records which titles already have buttons, so
 * UnlockBook can add a button later without duplicating one. DisplayBook and CloseCurrentBook
 * toggle the shared UI together with the chosen panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class LibraryScript : MonoBehaviour {
	public BookButton				m_ButtonPrefab;
	public UIGrid					m_BookList;
	public GameObject				m_SharedStuff;
	
	private string	m_CurrentOpenBook;
	public Book[] m_Books;
	
	private Dictionary<string, UIPanel>	m_DictionaryOfBooks = new Dictionary<string, UIPanel>();

	private void	Start()
	{
		for(int i = 0; i < m_Books.Length; ++i)
		{
			// The key check skips a second book with the same title, since Dictionary.Add would
			// throw on the duplicate key.
			if(m_Books[i].m_Unlocked && !m_DictionaryOfBooks.ContainsKey(m_Books[i].m_BookTitle))
			{
				AddBookButton(m_Books[i]);
			}
		}
		
		m_BookList.Reposition();
	}
	
	private void	AddBookButton(Book a_Book)
	{
		BookButton bookButton = Instantiate(m_ButtonPrefab) as BookButton;
		bookButton.transform.parent = m_BookList.transform;
		bookButton.transform.localPosition = Vector3.zero;
		bookButton.transform.localScale = Vector3.one;
		
		bookButton.InitBookButton(a_Book);
		m_DictionaryOfBooks.Add(a_Book.m_BookTitle, a_Book.m_Book);
	}
	
	private void	InitLibrary(List<Book> a_BookList)
	{
		for(int i = 0; i < a_BookList.Count; ++i)
		{
		}
	}
	
	/// <summary>
	/// Only the first book with a matching title is unlocked; an unknown title changes nothing.
	/// </summary>
	public void		UnlockBook(string a_Title)
	{
		for(int i = 0; i < m_Books.Length; ++i)
		{
			if(m_Books[i].m_BookTitle == a_Title)
			{
				m_Books[i].m_Unlocked = true;
				
				if(!m_DictionaryOfBooks.ContainsKey(m_Books[i].m_BookTitle))
				{
					AddBookButton(m_Books[i]);
					m_BookList.Reposition();
				}
				break;
			}
		}
	}
	
	// Called from our custom list of books
	public void		DisplayBook(string a_Title)
	{
		// The title must belong to a book that has a button, otherwise the indexer throws
		// KeyNotFoundException; CloseCurrentBook then relies on the stored title to find the same
		// panel.
		m_CurrentOpenBook = a_Title;
		m_SharedStuff.SetActiveRecursively(true);
		m_DictionaryOfBooks[m_CurrentOpenBook].gameObject.SetActiveRecursively(true);
	}
	
	public void		CloseCurrentBook()
	{
		m_SharedStuff.SetActiveRecursively(false);
		m_DictionaryOfBooks[m_CurrentOpenBook].gameObject.SetActiveRecursively(false);
		m_CurrentOpenBook = string.Empty;
	}
}
