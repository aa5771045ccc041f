namespace TeldaLio
{
	/// <summary>
	/// The progress of a scheduled asset bundle download, as AssetBundleManager reports it.
	/// </summary>
	public class AssetBundleLoadOperation
	{
		private bool isDone;

		public AssetBundleLoadOperation(bool done)
		{
			isDone = done;
		}

		public bool IsDone()
		{
			return isDone;
		}
	}
}
