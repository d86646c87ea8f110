// Stand-in for the platform's licence consumer contract (QuaneRen.MP2003.Globals.LicManager.ILicConsumer).
namespace QuaneRen.MP2003.Globals.LicManager
{
	public interface ILicConsumer
	{
	}
}
