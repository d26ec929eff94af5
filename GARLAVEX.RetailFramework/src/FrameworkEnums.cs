namespace GARLAVEX.RetailFramework
{
	/// <summary>
	/// Layer of the suite a module or an exception belongs to.
	/// </summary>
	public enum VSFLayer
	{
		Platform,
		Services,
		Business,
		Vertical,
		Connector,
		Customization,
		Content,
		Application,
		BusinessApplication,
		Broker,
		DataAccess,
		ObjectAndDataAccess,
		_3ServiceLayer
	}

	/// <summary>
	/// Where a module's assemblies are installed.
	/// </summary>
	public enum ModuleLocation
	{
		ApplicationPath,
		GAC,
		Local,
		Connector,
		Client
	}

	public enum UpgradeStatus
	{
		OK,
		Upgrade,
		Fail
	}

	public enum ConfigFileType
	{
		Machine,
		Common,
		Client
	}

	/// <summary>
	/// Outcome of synchronizing one object.
	/// </summary>
	public enum DataSyncResult
	{
		None,
		Success,
		Added,
		Updated,
		Deleted,
		AlreadyDone,
		Warning,
		Incomplete,
		Failure
	}

	public enum DataSyncType
	{
		Full,
		Incremental,
		Refresh,
		Update,
		Upload,
		SingleEntity,
		PendingEntities
	}

	public enum OpType
	{
		EQ,
		LT,
		LTEQ,
		GT,
		GTEQ
	}

	public enum ConditionType
	{
		Proposition,
		Predicate,
		PredicateValue
	}

	public delegate bool DomainProposition(EventContext context);

	public delegate void RuleAction(EventContext context);

	public delegate bool FindEntityCallback(Entity entity);

	/// <summary>
	/// Names of the central servers; any other CentralServer setting is a host name.
	/// </summary>
	public enum CentralServerEnum
	{
		Production,
		Staging,
		Development
	}

	/// <summary>
	/// Scheme of the central web service URL.
	/// </summary>
	public enum CentralProtocol
	{
		http,
		https
	}

	public enum ProxyType
	{
		None,
		Default
	}

	/// <summary>
	/// Sales channel of a transaction; indexes MachineConfig's per-channel order import settings.
	/// </summary>
	public enum TransactionSource
	{
		Pos,
		WebStore,
		Phone,
		Kiosk,
		Club,
		Event,
		Other
	}

	public enum BusinessEventID
	{
		Write,
		Delete,
		AddMember,
		RemoveMember,
		SynchronizeAdapters,
		Adapt
	}
}
