/// <summary>
/// Player state sent along with offer-wall events (Trialpay.state).
/// </summary>
public interface IState
{
    void SetCustomParamValue(string name, string value);
}
