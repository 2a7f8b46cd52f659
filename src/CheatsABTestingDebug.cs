/*
 * Shows the database A/B test index, bucket name and test name in a label, reading them again from
 * DatabaseUpdater each time the object is enabled.
 */
using UnityEngine;

public class CheatsABTestingDebug : MonoBehaviour
{
    public UILabel m_Label;

    private void OnEnable()
    {
        int databaseUpdaterIndex = DatabaseUpdater.GetDatabaseABIndex();
        string databaseUpdaterBucket = DatabaseUpdater.GetDatabaseABBucketName();
        string databaseUpdaterTest = DatabaseUpdater.GetDatabaseABTestName();

        m_Label.text = "You are in bucket [" + databaseUpdaterIndex + "] called [" + databaseUpdaterBucket + "] for the test [" + databaseUpdaterTest + "].";
    }
}
