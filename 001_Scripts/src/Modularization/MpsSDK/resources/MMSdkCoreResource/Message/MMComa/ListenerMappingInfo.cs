namespace TeldaLio
{
	/// <summary>
	/// One listener that a CoMa listener was mapped onto: the listener id and the key and tag it listens to.
	/// </summary>
	public class ListenerMappingInfo
	{
		public long listenerId;
		public string key;
		public string tag;
	}
}
