/// <summary>
/// Ids of the texts in TextList; the value is the id, so each number must match the text table.
/// The map names (MultiRoomMain.m_MapNames) and texts 113, 118, 194 are asked for by number.
/// </summary>
public enum TextType
{
	MESSAGE21 = 21,
	MESSAGE36 = 36,
	MESSAGE37 = 37,
	MESSAGE38 = 38,
	MESSAGE39 = 39,
	MESSAGE55 = 55,
	MESSAGE56 = 56,
	MESSAGE93 = 93,
	MESSAGE114 = 114,
	LEVEL_TEXT = 200,
	NETERROR = 201,
	ROUND = 202,
	WIN = 203,
	RATING = 204,
	// Then five more of each (211-215, 221-225), in part type order (bumper, wheel, muffler, spoiler, colour, decal).
	kLounge_PartText0 = 210,
	kLounge_DefaultPartText0 = 220
}
