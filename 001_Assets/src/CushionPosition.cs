/// <summary>
/// The four cushions of the table, as seen from above.
/// </summary>
public enum CushionPosition
{
    Top,
    Bottom,
    Left,
    Right
}
