using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Config
{
	/// <summary>
	/// Bit flags: platform bits and the Debug attribute bit can be combined in one value.
	/// </summary>
	[System.Flags]
	public enum DistributionType
	{
		Invalid = 0x0,
		iPhone = 0x2,
		iPhonePro = 0x4,
		iPad = 0x8,
		iPadPro = 0x10,
		Google = 0x20,
		Amazon = 0x40,
		Debug = 0x400,
		AllAttributes = Debug,
		AllPlatforms = iPhone|iPhonePro|iPad|iPadPro|Google|Amazon,
		iOS = iPhone|iPhonePro|iPad|iPadPro,
		Android = Google|Amazon,
		Free = iPhone|iPad|Google|Amazon,
		Pro = iPhonePro|iPadPro,
	}

	private const DistributionType IS_DEBUG_FLAG = DistributionType.Invalid;

	public static DistributionType Distribution
	{
		get
		{
			DistributionType dist = DistributionType.Invalid;

			// The build is fixed to Google here, combined with the debug flag constant.
			dist |= DistributionType.Google;

			dist |= IS_DEBUG_FLAG;

			return dist;
		}
	}

	public static DistributionType DistributionWithoutAttributes
	{
		get {
			// Keeps only the platform bits, dropping attributes such as Debug.
			return Distribution & DistributionType.AllPlatforms;
		}
	}

	public static bool does_distribution_contain_bits(DistributionType distribution)
	{
		// special case Debug to also get all other flags, otherwise when base distribution matches the Debug flag, matching will fail.
		if(does_distribution_contain_matching_bits(distribution, DistributionType.Debug))
		{
			return does_distribution_contain_matching_bits(distribution, Config.Distribution);
		}

		return does_distribution_contain_matching_bits(distribution, Config.DistributionWithoutAttributes);
	}

	public static bool does_distribution_contain_matching_bits(DistributionType distribution_a, DistributionType distribution_b)
	{
		// True when the two values share at least one bit.
		return !((distribution_a & distribution_b) == DistributionType.Invalid);
	}

	/// <summary>
	/// Validity check a set of distribution types for duplicate or omitted platform types.
	/// </summary>
	public static bool validity_check_distribution(List<DistributionType> list_of_types)
	{
		// All required platforms that must be defined in the check_list
		const DistributionType required_platforms_list = DistributionType.AllPlatforms;

		// error check the check list for null
		if(list_of_types == null)
		{
			Debug.LogWarning("list_of_types is null!");
			return false;
		}

		// error check the check list for size
		if(list_of_types.Count == 0)
		{
			Debug.LogWarning("list_of_types is empty!");
			return false;
		}

		// error check the check list for distinct elements, we do not want duplicate entries in the check list!
		if(list_of_types.Count != list_of_types.Distinct().Count())
		{
			Debug.LogWarning("list_of_types has duplicates!");
			return false;
		}

		// Collects platform bits seen so far, to catch overlaps and, at the end, gaps.
		DistributionType check_list_length_test = DistributionType.Invalid;

		foreach(var type in list_of_types)
		{
			// make sure the type isn't Invalid
			if(type == DistributionType.Invalid)
			{
				Debug.LogWarning("type is Invalid");
				return false;
			}

			// ignore these special cases
			if(does_distribution_contain_matching_bits(type, DistributionType.Debug))
			{
				continue;
			}

			if(does_distribution_contain_matching_bits(check_list_length_test, type))
			{
				Debug.LogWarning("Failed check list on type " + type.ToString());
				return false;
			}

			check_list_length_test |= type;
		}

		if(check_list_length_test != required_platforms_list)
		{
			// XOR against the full set names the missing platform bits.
			Debug.LogWarning("Failed check list! check_list is missing " + (check_list_length_test ^ required_platforms_list).ToString() );

			return false;
		}

		return true;
	}
}
