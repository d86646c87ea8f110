// Stand-in for the host cash desk's message kinds and input devices
// (QuaneRen.MP2003.CashDesk.Globals.CashProfile).
namespace QuaneRen.MP2003.CashDesk.Globals.CashProfile
{
	public enum MessageType
	{
		Error,
		ErrorQuestion,
		Info,
		Question,
		Warning,
		WarningQuestion
	}

	/// <summary>Where an input came from.</summary>
	public enum Device
	{
		Keyboard,
		Scanner
	}
}
