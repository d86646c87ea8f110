// Stand-in for the host cash desk's article (QuaneRen.MP2003.Globals.CashDesk.Article): a good as the
// domain found it by its bar code, with its package (piece or weight, number properties).
using System.Collections.Generic;
using QuaneRen.Globals.Units;

namespace QuaneRen.MP2003.Globals.CashDesk
{
	public class Article
	{
		public Article(string barCode, string name, Money price, ArticlePack pack)
		{
			BarCode = barCode;
			Name = name;
			Price = price;
			Pack = pack;
			Count = new Quantity(0, pack.QuantityType);
		}

		public string BarCode { get; }

		public string Name { get; }

		/// <summary>The price of one piece or one kilogram.</summary>
		public Money Price { get; }

		public ArticlePack Pack { get; }

		/// <summary>The quantity the bar code carries (a weight label); zero when it carries none.</summary>
		public Quantity Count { get; }
	}

	public class ArticlePack
	{
		private readonly Dictionary<SyncConst.NumProperty.PropertyKey, int> _numberProperties;

		public ArticlePack(Quantity.QuantityTypes quantityType, Dictionary<SyncConst.NumProperty.PropertyKey, int> numberProperties)
		{
			QuantityType = quantityType;
			_numberProperties = numberProperties;
		}

		public Quantity.QuantityTypes QuantityType { get; }

		/// <summary>0 when the package has no such property.</summary>
		public int GetNumberProperty(SyncConst.NumProperty.PropertyKey key)
		{
			int value;
			return _numberProperties.TryGetValue(key, out value) ? value : 0;
		}
	}
}
