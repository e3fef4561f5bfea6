/*
 * Mutable name/value struct with no serialization. Both members are settable, and default(Pair<T>)
 * holds a null name and default(T).
 */
namespace Drarorel
{
  #region public struct Pair<T>
  public struct Pair<T>
  {
    #region Fields
    private string name;
    private T value;
    #endregion

    #region Constructors
    public Pair( string name, T value )
    {
      this.name = name;
      this.value = value;
    }
    #endregion

    #region Properties
    #region Property: string Name
    public string Name
    {
      get { return this.name; }
      set { this.name = value; }
    }
    #endregion
    #region Property: T Value
    public T Value
    {
      get { return this.value; }
      set { this.value = value; }
    }
    #endregion
    #endregion
  }
  #endregion
}
