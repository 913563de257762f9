/// <summary>
/// Names five elemental attributes plus None, the enum's default zero value.
/// </summary>
public enum AttributeType
{
    None,
    Thunder,
    Water,
    Flame,
    Light,
    Darkness
}
