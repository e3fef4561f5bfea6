/// <summary>
/// Four motion states, where Rolling, declared first, is 0 and therefore the default value.
/// </summary>
public enum State

{

	Rolling,

	Sliding,

	Spinning,

	Stationary

}
