/*
 * Two directions, not flags; Serialize is zero and the default.
 */
namespace GARLAVEX.RetailFramework.Synchronization {
	public enum SerializeDirection {
		Serialize,
		Deserialize
	}
}
