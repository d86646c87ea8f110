using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NextMGP800TL.JSONEntitys.OutType
{
	/// <summary>
	/// One "Pay" object of a report; its fields are kept as the printer sends them.
	/// </summary>
	public class PayRep
	{
		[JsonExtensionData]
		public IDictionary<string, JToken> Fields { get; set; }
	}
}
