namespace Assets.Scripts.Pool.Controller.AppFsm.MatchAppState
{
	/// <summary>
	/// Provides control over match state.
	/// </summary>
    public class MatchStateCtrl : BaseMatchStateCtrl<MatchScreen>  {

        #region INIT
		
		/// <summary>
		/// Concrete controller using the plain MatchScreen; all behaviour comes from the base
		/// class.
		/// </summary>
		public  MatchStateCtrl() : base()
		{
		}
		
		#endregion	
    }
}
