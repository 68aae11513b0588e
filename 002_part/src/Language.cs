/// <summary>
/// Languages of the game's texts; the value indexes "Korean:English" strings, so KOR must stay 0.
/// </summary>
public enum Language
{
	KOR = 0,
	ENG = 1
}
