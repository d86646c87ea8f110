// Stand-in for the host platform's quantity value (QuaneRen.Globals.Units.Quantity): a count of pieces,
// or a weight kept in grams.
namespace QuaneRen.Globals.Units
{
	public struct Quantity
	{
		public enum QuantityTypes
		{
			Count,
			Weight,
			WeightNoScale
		}

		/// <summary>value is pieces for Count and kilograms for the weight types.</summary>
		public Quantity(decimal value, QuantityTypes type)
		{
			Type = type;
			Amount = type == QuantityTypes.Count ? value : value * 1000m;
		}

		public QuantityTypes Type { get; private set; }

		/// <summary>Pieces, or grams for the weight types.</summary>
		public decimal Amount { get; private set; }

		public static Quantity operator +(Quantity a, Quantity b)
		{
			return new Quantity { Type = a.Type, Amount = a.Amount + b.Amount };
		}

		public static bool operator ==(Quantity a, Quantity b)
		{
			return a.Type == b.Type && a.Amount == b.Amount;
		}

		public static bool operator !=(Quantity a, Quantity b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return obj is Quantity && this == (Quantity)obj;
		}

		public override int GetHashCode()
		{
			return Amount.GetHashCode() ^ (int)Type;
		}
	}
}
