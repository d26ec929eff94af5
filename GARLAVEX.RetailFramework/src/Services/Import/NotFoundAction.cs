namespace GARLAVEX.RetailFramework.Services.Import
{
	/// <summary>
	/// Actions when nothing is found; Null is zero, distinct from None at three.
	/// </summary>
	public enum NotFoundAction
	{
		Null,
		Insert, 
		Fail,
		None
	}
}
