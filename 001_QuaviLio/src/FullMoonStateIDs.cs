/// <summary>
/// Full moon mode states; Invalid is 4, so a default value reads as Starting.
/// </summary>
public enum FullMoonStateIDs {
		Starting = 0,
		Ending = 1,
		Active = 2,
		Inactive = 3,
		Invalid = 4
	}
