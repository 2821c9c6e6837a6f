using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// Unit tests for the Config class.
/// </summary>
public static class ConfigUnitTest
{
	/// <summary>
	/// Checks which distribution types share matching bits.
	/// </summary>
	[Conditional("UNITY_EDITOR")]
	public static void run()
	{
        // AllPlatforms should not contain "Debug".
        if ( Config.does_distribution_contain_matching_bits( Config.DistributionType.AllPlatforms, Config.DistributionType.Debug ) == true )
        {
            // Checks only log errors and never throw, so a failed check does not stop the checks
            // after it.
            Debug.LogError("Failed Test! AllPlatforms");
        }
        // AllPlatforms should contain "iPhone".
        if ( Config.does_distribution_contain_matching_bits( Config.DistributionType.AllPlatforms, Config.DistributionType.iPhone ) == false )
        {
            Debug.LogError("Failed Test! AllPlatforms");
        }
        // AllPlatforms should contain "iPhonePro".
        if ( Config.does_distribution_contain_matching_bits( Config.DistributionType.AllPlatforms, Config.DistributionType.iPhonePro ) == false )
        {
            Debug.LogError("Failed Test! AllPlatforms");
        }
        // AllPlatforms should contain "iPad".
        if ( Config.does_distribution_contain_matching_bits( Config.DistributionType.AllPlatforms, Config.DistributionType.iPad ) == false )
        {
            Debug.LogError("Failed Test! AllPlatforms");
        }
        // AllPlatforms should contain "iPadPro".
        if ( Config.does_distribution_contain_matching_bits( Config.DistributionType.AllPlatforms, Config.DistributionType.iPadPro ) == false )
        {
            Debug.LogError("Failed Test! AllPlatforms");
        }
        // AllPlatforms should contain "Google".
        if ( Config.does_distribution_contain_matching_bits( Config.DistributionType.AllPlatforms, Config.DistributionType.Google ) == false )
        {
            Debug.LogError("Failed Test! AllPlatforms");
        }
        // AllPlatforms should contain "Amazon".
        if ( Config.does_distribution_contain_matching_bits( Config.DistributionType.AllPlatforms, Config.DistributionType.Amazon ) == false )
        {
            Debug.LogError("Failed Test! AllPlatforms");
        }

        // Debug should contain "Debug".
        if ( Config.does_distribution_contain_matching_bits( Config.DistributionType.Debug, Config.DistributionType.Debug ) == false )
        {
            // These log lines read "AllAttributes" although they test the Debug flag, so search
            // the log by this label.
            Debug.LogError("Failed Test! AllAttributes");
        }
        // Debug should not contain "iPhone".
        if ( Config.does_distribution_contain_matching_bits( Config.DistributionType.Debug, Config.DistributionType.iPhone ) == true )
        {
            Debug.LogError("Failed Test! AllAttributes");
        }
        // Debug should not contain "iPhonePro".
        if ( Config.does_distribution_contain_matching_bits( Config.DistributionType.Debug, Config.DistributionType.iPhonePro ) == true )
        {
            Debug.LogError("Failed Test! AllAttributes");
        }
        // Debug should not contain "iPad".
        if ( Config.does_distribution_contain_matching_bits( Config.DistributionType.Debug, Config.DistributionType.iPad ) == true )
        {
            Debug.LogError("Failed Test! AllAttributes");
        }
        // Debug should not contain "iPadPro".
        if ( Config.does_distribution_contain_matching_bits( Config.DistributionType.Debug, Config.DistributionType.iPadPro ) == true )
        {
            Debug.LogError("Failed Test! AllAttributes");
        }
        // Debug should not contain "Google".
        if ( Config.does_distribution_contain_matching_bits( Config.DistributionType.Debug, Config.DistributionType.Google ) == true )
        {
            Debug.LogError("Failed Test! AllAttributes");
        }
        // Debug should not contain "Amazon".
        if ( Config.does_distribution_contain_matching_bits( Config.DistributionType.Debug, Config.DistributionType.Amazon ) == true )
        {
            Debug.LogError("Failed Test! AllAttributes");
        }

        // iOS.Attributes should not contain "Debug".
        if ( Config.does_distribution_contain_matching_bits( Config.DistributionType.iOS, Config.DistributionType.Debug ) == true )
        {
            Debug.LogError("Failed Test! iOS");
        }
        // iOS.Attributes should contain "iPhone".
        if ( Config.does_distribution_contain_matching_bits( Config.DistributionType.iOS, Config.DistributionType.iPhone ) == false )
        {
            Debug.LogError("Failed Test! iOS");
        }
        // iOS.Attributes should contain "iPhonePro".
        if ( Config.does_distribution_contain_matching_bits( Config.DistributionType.iOS, Config.DistributionType.iPhonePro ) == false )
        {
            Debug.LogError("Failed Test! iOS");
        }
        // iOS.Attributes should contain "iPad".
        if ( Config.does_distribution_contain_matching_bits( Config.DistributionType.iOS, Config.DistributionType.iPad ) == false )
        {
            Debug.LogError("Failed Test! iOS");
        }
        // iOS.Attributes should contain "iPadPro".
        if ( Config.does_distribution_contain_matching_bits( Config.DistributionType.iOS, Config.DistributionType.iPadPro ) == false )
        {
            Debug.LogError("Failed Test! iOS");
        }
        // iOS.Attributes should not contain "Google".
        if ( Config.does_distribution_contain_matching_bits( Config.DistributionType.iOS, Config.DistributionType.Google ) == true )
        {
            Debug.LogError("Failed Test! iOS");
        }
        // iOS.Attributes should not contain "Amazon".
        if ( Config.does_distribution_contain_matching_bits( Config.DistributionType.iOS, Config.DistributionType.Amazon ) == true )
        {
            Debug.LogError("Failed Test! iOS");
        }

        // Android.Attributes should not contain "Debug".
        if ( Config.does_distribution_contain_matching_bits( Config.DistributionType.Android, Config.DistributionType.Debug ) == true )
        {
            Debug.LogError("Failed Test! Android");
        }
        // Android.Attributes should not contain "iPhone".
        if ( Config.does_distribution_contain_matching_bits( Config.DistributionType.Android, Config.DistributionType.iPhone ) == true )
        {
            Debug.LogError("Failed Test! Android");
        }
        // Android.Attributes should not contain "iPhonePro".
        if ( Config.does_distribution_contain_matching_bits( Config.DistributionType.Android, Config.DistributionType.iPhonePro ) == true )
        {
            Debug.LogError("Failed Test! Android");
        }
        // Android.Attributes should not contain "iPad".
        if ( Config.does_distribution_contain_matching_bits( Config.DistributionType.Android, Config.DistributionType.iPad ) == true )
        {
            Debug.LogError("Failed Test! Android");
        }
        // Android.Attributes should not contain "iPadPro".
        if ( Config.does_distribution_contain_matching_bits( Config.DistributionType.Android, Config.DistributionType.iPadPro ) == true )
        {
            Debug.LogError("Failed Test! Android");
        }
        // Android.Attributes should contain "Google".
        if ( Config.does_distribution_contain_matching_bits( Config.DistributionType.Android, Config.DistributionType.Google ) == false )
        {
            Debug.LogError("Failed Test! Android");
        }
        // Android.Attributes should contain "Amazon".
        if ( Config.does_distribution_contain_matching_bits( Config.DistributionType.Android, Config.DistributionType.Amazon ) == false )
        {
            Debug.LogError("Failed Test! Android");
        }

        // Free should not contain "Debug".
        if ( Config.does_distribution_contain_matching_bits( Config.DistributionType.Free, Config.DistributionType.Debug ) == true )
        {
            // Free overlaps the base iPhone and iPad flags and both Android stores, but not the
            // Pro flags.
            Debug.LogError("Failed Test! Free");
        }
        // Free should contain "iPhone".
        if ( Config.does_distribution_contain_matching_bits( Config.DistributionType.Free, Config.DistributionType.iPhone ) == false )
        {
            Debug.LogError("Failed Test! Free");
        }
        // Free should not contain "iPhonePro".
        if ( Config.does_distribution_contain_matching_bits( Config.DistributionType.Free, Config.DistributionType.iPhonePro ) == true )
        {
            Debug.LogError("Failed Test! Free");
        }
        // Free should contain "iPad".
        if ( Config.does_distribution_contain_matching_bits( Config.DistributionType.Free, Config.DistributionType.iPad ) == false )
        {
            Debug.LogError("Failed Test! Free");
        }
        // Free should not contain "iPadPro".
        if ( Config.does_distribution_contain_matching_bits( Config.DistributionType.Free, Config.DistributionType.iPadPro ) == true )
        {
            Debug.LogError("Failed Test! Free");
        }
        // Free should contain "Google".
        if ( Config.does_distribution_contain_matching_bits( Config.DistributionType.Free, Config.DistributionType.Google ) == false )
        {
            Debug.LogError("Failed Test! Free");
        }
        // Free should contain "Amazon".
        if ( Config.does_distribution_contain_matching_bits( Config.DistributionType.Free, Config.DistributionType.Amazon ) == false )
        {
            Debug.LogError("Failed Test! Free");
        }

        // Pro should not contain "Debug".
        if ( Config.does_distribution_contain_matching_bits( Config.DistributionType.Pro, Config.DistributionType.Debug ) == true )
        {
            // Pro overlaps only iPhonePro and iPadPro. Together with the Free checks, this shows
            // the two editions are kept apart in these flags.
            Debug.LogError("Failed Test! Pro");
        }
        // Pro should not contain "iPhone".
        if ( Config.does_distribution_contain_matching_bits( Config.DistributionType.Pro, Config.DistributionType.iPhone ) == true )
        {
            Debug.LogError("Failed Test! Pro");
        }
        // Pro should contain "iPhonePro".
        if ( Config.does_distribution_contain_matching_bits( Config.DistributionType.Pro, Config.DistributionType.iPhonePro ) == false )
        {
            Debug.LogError("Failed Test! Pro");
        }
        // Pro should not contain "iPad".
        if ( Config.does_distribution_contain_matching_bits( Config.DistributionType.Pro, Config.DistributionType.iPad ) == true )
        {
            Debug.LogError("Failed Test! Pro");
        }
        // Pro should contain "iPadPro".
        if ( Config.does_distribution_contain_matching_bits( Config.DistributionType.Pro, Config.DistributionType.iPadPro ) == false )
        {
            Debug.LogError("Failed Test! Pro");
        }
        // Pro should not contain "Google".
        if ( Config.does_distribution_contain_matching_bits( Config.DistributionType.Pro, Config.DistributionType.Google ) == true )
        {
            Debug.LogError("Failed Test! Pro");
        }
        // Pro should not contain "Amazon".
        if ( Config.does_distribution_contain_matching_bits( Config.DistributionType.Pro, Config.DistributionType.Amazon ) == true )
        {
            Debug.LogError("Failed Test! Pro");
        }
    }
}
