/*
 * Logs screenshot upload results: success logs the returned dictionary, and failure logs an error
 * with the failure flag.
 */
using UnityEngine;
using System.Collections.Generic;


public class UploadScreenshotOnDisable : MonoBehaviour
{
    public ScreenshotTaker m_ScreenshotTaker;

    void ImageUploadSuccess( Dictionary<string, object> a_Dict )
    {
        Debug.Log( "Image upload succeeded! Dict = [" + a_Dict + "]." );
    }
    void ImageUploadFailed( bool a_Failed )
    {
        Debug.LogError( "Image upload failed with Failed = [" + a_Failed + "]." );
    }
}
