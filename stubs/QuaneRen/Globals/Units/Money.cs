// Stand-in for the host platform's money value (QuaneRen.Globals.Units.Money): an amount in minor units.
namespace QuaneRen.Globals.Units
{
	public struct Money
	{
		public Money(decimal minorUnits)
		{
			DecimalAmount = minorUnits;
		}

		/// <summary>The amount in minor units (kopecks).</summary>
		public decimal DecimalAmount { get; }

		/// <summary>The amount in major units (roubles).</summary>
		public decimal Amount
		{
			get { return DecimalAmount / 100m; }
		}

		public override string ToString()
		{
			return (DecimalAmount / 100m).ToString("0.00");
		}
	}
}
