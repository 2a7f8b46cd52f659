// Stand-in for the NGUI 2.x UI plug-in (BetterList): a growable list with a public size, as UIPanel.widgets is read.
using System.Collections.Generic;

public class BetterList<T>
{
	public T[] buffer = new T[0];
	public int size;

	public T this[int i]
	{
		get { return buffer[i]; }
		set { buffer[i] = value; }
	}

	public void Add(T item)
	{
		if (size == buffer.Length)
			System.Array.Resize(ref buffer, System.Math.Max(8, size * 2));
		buffer[size++] = item;
	}

	public bool Contains(T item)
	{
		for (int i = 0; i < size; i++)
			if (EqualityComparer<T>.Default.Equals(buffer[i], item))
				return true;
		return false;
	}

	public bool Remove(T item)
	{
		for (int i = 0; i < size; i++)
		{
			if (EqualityComparer<T>.Default.Equals(buffer[i], item))
			{
				size--;
				System.Array.Copy(buffer, i + 1, buffer, i, size - i);
				buffer[size] = default(T);
				return true;
			}
		}
		return false;
	}

	public void Clear()
	{
		// Clear also wipes the stored items, while NGUI's BetterList.Clear only sets size to 0.
		System.Array.Clear(buffer, 0, buffer.Length);
		size = 0;
	}

	public T[] ToArray()
	{
		T[] result = new T[size];
		System.Array.Copy(buffer, result, size);
		return result;
	}

	public IEnumerator<T> GetEnumerator()
	{
		for (int i = 0; i < size; i++)
			yield return buffer[i];
	}
}
