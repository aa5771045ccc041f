namespace TeldaLio {
	/// <summary>
	/// Log levels of MiviVo, in increasing order: a message is logged when the set level is at or below its own.
	/// </summary>
	public enum MMLOGLEVEL {
		VERBOSE,
		DEBUG,
		INFO,
		WARNING,
		ERROR
	}
}
