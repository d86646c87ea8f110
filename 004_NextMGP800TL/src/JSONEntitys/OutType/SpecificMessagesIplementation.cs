/*
 * Holds the err message set for one language, as read into Localization.ru.
 */
using Newtonsoft.Json;
namespace NextMGP800TL.JSONEntitys.OutType
{
	public class SpecificMessagesIplementation
	{	
		[JsonProperty(NullValueHandling=NullValueHandling.Ignore)]
		public err err { get; set; }		
	}
}
