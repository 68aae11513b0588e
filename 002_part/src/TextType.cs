/// <summary>
/// Ids of the texts in TextList; the value is the id, so each number must match the text table.
/// The map names are reached by casting their ids (MultiRoomMain.m_MapNames).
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
	MAP_SMART1 = 66,
	MAP_SMART2 = 67,
	MAP_SMART3 = 68,
	MAP_SMART4 = 69,
	MAP_SPEED1 = 70,
	MAP_SPEED2 = 71,
	MAP_SPEED3 = 72,
	MAP_SPEED4 = 73,
	MESSAGE93 = 93,
	MESSAGE113 = 113,
	MESSAGE114 = 114,
	MESSAGE118 = 118,
	MAP_SMART_RANDOM = 175,
	MAP_SPEED_RANDOM = 176,
	MESSAGE194 = 194,
	LEVEL_TEXT = 200,
	NETERROR = 201,
	ROUND = 202,
	WIN = 203,
	RATING = 204,
	// Six part texts each, in part type order (bumper, wheel, muffler, spoiler, colour, decal).
	kLounge_PartText0 = 210,
	kLounge_PartText1,
	kLounge_PartText2,
	kLounge_PartText3,
	kLounge_PartText4,
	kLounge_PartText5,
	kLounge_DefaultPartText0 = 220,
	kLounge_DefaultPartText1,
	kLounge_DefaultPartText2,
	kLounge_DefaultPartText3,
	kLounge_DefaultPartText4,
	kLounge_DefaultPartText5
}
