namespace GARLAVEX.RetailFramework.Entities
{
	///<remarks>
	/// Do Not Make Nullable, this is not a Nullable type
	///</remarks>
	public enum ClubType : int {
		Standard				= 0,
		CustomerSelect			= 1
	}
}
