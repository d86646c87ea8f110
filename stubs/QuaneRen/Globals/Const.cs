// Stand-in for the host platform's value helpers (QuaneRen.Globals.Const).
namespace QuaneRen.Globals
{
	public static class Const
	{
		public static bool IsInteger(string value)
		{
			int result;
			return int.TryParse(value, out result);
		}
	}
}
