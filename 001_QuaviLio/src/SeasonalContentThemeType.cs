/// <summary>
/// Numbers the seasonal themes from 1 to 13, with 0 reserved for Invalid.
/// </summary>
public enum SeasonalContentThemeType {
	Invalid = 0,
	Theme01 = 1,
	Theme02 = 2,
	Theme03 = 3,
	Theme04 = 4,
	Theme05 = 5,
	Theme06 = 6,
	Theme07 = 7,
	Theme08 = 8,
	Theme09 = 9,
	Theme10 = 10,
	Theme11 = 11,
	Theme12 = 12,
	Theme13 = 13,
}
