using System.Collections;
using UnityEngine;


/// <summary>
/// MonoBehaviour that will run unit tests and quit the application when complete
/// Use in conjunction with a -batchmode -executeMethod command on the command line
/// For additional options, see http://docs.unity3d.com/Documentation/Manual/CommandLineArguments.html
/// </summary>
public class UnitTestRunner : MonoBehaviour
{
    [SerializeField]
    public ResourceID m_empty_valid_test_resource;
    [SerializeField]
    public ResourceID m_machine_resource;

    private static ResourceID s_machine_resource_id = null;
    private static ResourceID s_test_resource_id;

    public static ResourceID MachineResourceID
    {
        get
        {
            return s_machine_resource_id;
        }
    }

    public static ResourceID TestResourceID
    {
        get
        {
            return UnitTestRunner.s_test_resource_id;
        }
    }

    /// <summary>
    /// Saved data is wiped before any test runs, so results do not depend on earlier sessions; the
    /// app quits only once testing is no longer active.
    /// </summary>
    void Awake()
    {
        PlayerPrefs.DeleteAll();
        SaveSystem.delete_all("CoinDozerSave");

        // These are set before execute_unit_tests so that tests reading MachineResourceID or
        // TestResourceID see these values.
        s_test_resource_id = m_empty_valid_test_resource;
        s_machine_resource_id = m_machine_resource;

        // Execute tests
        UnitTest.UnitTestManager.execute_unit_tests(null, null);

        // Run the test coroutine to wait for all tests to be complete
        StartCoroutine(wait_for_tests_coroutine());
	}

    // Wait for the testing to complete before quitting
    IEnumerator wait_for_tests_coroutine()
    {
        // Wait while UnitTestManager is still testing
        yield return new WaitWhile(() => UnitTest.UnitTestManager.IsUnitTestingActive);

        // quit - all tests are complete
        UnityEngine.Application.Quit();
    }
}
