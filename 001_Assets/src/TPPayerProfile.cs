/// <summary>
/// Player payer profile as the native state keeps it; crosses the bridge as its int value, and no
/// value is named in managed code.
/// </summary>
public enum TPPayerProfile
{
}
