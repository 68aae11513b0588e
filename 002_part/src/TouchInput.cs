/// <summary>
/// Input states a drag handler is told about. Gallery passes 1 for a held mouse, so HOLD is 1.
/// </summary>
public enum TouchInput
{
	HOLD = 1,
	HOLD_MULTI = 2
}
