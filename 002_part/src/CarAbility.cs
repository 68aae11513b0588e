/// <summary>
/// A car's stats as CarParts keeps them; CarParts declares its ability fields with this type and
/// reads no member of it.
/// </summary>
[System.Serializable]
public class CarAbility
{
}
