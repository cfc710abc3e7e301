/*
 * Both operations do nothing, and CheckOut always returns true.
 */
namespace IxmeZa
{
	public static class SourceControl
	{
		public static bool CheckOut(string assetPath, bool assetItself = true, bool meta = true)
		{
			return true;
		}

		public static void Revert(string assetPath, bool force)
		{
		}
	}
}
