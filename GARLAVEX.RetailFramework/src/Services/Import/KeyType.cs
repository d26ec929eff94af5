/*
 * Six key kinds numbered 0 to 5; PrimaryKey is the default.
 */
namespace GARLAVEX.RetailFramework.Services.Import {
	public enum KeyType {
		PrimaryKey,
		GlobalKey,
		DomainKey,
		RemoteKey,
		ExternalKey,
		KeySet
	}
}
