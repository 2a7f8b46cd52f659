/*
 * Starts an asynchronous level load when the component starts, either additive or replacing, by
 * name or by build index, and logs when the load finishes.
 */
using System.Collections;
using UnityEngine;

public class scrAsyncLoadLevel : MonoBehaviour
{
    public bool additive;
    public int levelIndex;
    public string levelName = string.Empty;
    private IEnumerator Start()
    {
        AsyncOperation async;

        // An empty levelName selects the index overload, so any non-empty name takes priority over
        // levelIndex.
        if (this.additive)
            if (levelName == string.Empty)
                async = Application.LoadLevelAdditiveAsync(this.levelIndex);
            else
                async = Application.LoadLevelAdditiveAsync(this.levelName);
        else if (levelName == string.Empty)
            async = Application.LoadLevelAsync(this.levelIndex);
        else
            async = Application.LoadLevelAsync(this.levelName);

        // Start is a coroutine here, so yielding the operation suspends it until loading
        // completes.
        yield return async;

        Debug.Log("Loading complete");
    }
}
