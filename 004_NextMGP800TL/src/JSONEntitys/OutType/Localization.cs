/*
 * Looks up error text by name. GetErrorMessage finds a public property of type err whose name
 * equals errorCode and returns that property's value from ru.err, or null when no property has
 * that name.
 */
using System.Linq;
using Newtonsoft.Json;
namespace NextMGP800TL.JSONEntitys.OutType
{
	public class Localization
	{
		[JsonProperty(NullValueHandling=NullValueHandling.Ignore)]
		public SpecificMessagesIplementation ru { get; set; }
		
		public string GetErrorMessage(string errorCode,string local = "ru" )
		{
			var prop = typeof(err).GetProperties().Where(i => i.Name == errorCode).ToList().Count != 0 ? typeof(err).GetProperties().Where(i => i.Name == errorCode).FirstOrDefault() : null;
			if(prop != null)
			{
				return prop.GetValue(ru.err, null).ToString();
			}
			return null;
		}
	}
}
