// Stand-in for the host platform's device parameter (QuaneRen.Globals.Parameter): a keyed value with its
// caption and limits, as a driver lists it for the settings dialog.
namespace QuaneRen.Globals
{
	public class Parameter
	{
		public enum ParametrType
		{
			String,
			Integer,
			Choice,
			FilePath
		}

		public Parameter(int key, string value, int min, int max, string caption)
		{
			Key = key;
			StringValue = value;
			Min = min;
			Max = max;
			Caption = caption;
			Type = ParametrType.String;
		}

		public Parameter(int key, string value, string[] choices, string caption)
		{
			Key = key;
			StringValue = value;
			Choices = choices;
			Caption = caption;
			Type = ParametrType.Choice;
		}

		public Parameter(int key, int value, int min, int max, string caption)
			: this(key, value, min, max, caption, false)
		{
		}

		public Parameter(int key, int value, int min, int max, string caption, bool isHidden)
		{
			Key = key;
			Min = min;
			Max = max;
			Caption = caption;
			IsHidden = isHidden;
			Type = ParametrType.Integer;
			IntValue = value;
		}

		public int Key { get; }

		public string Caption { get; }

		public int Min { get; }

		public int Max { get; }

		public string[] Choices { get; }

		public bool IsHidden { get; }

		public ParametrType Type { get; }

		public string StringValue { get; set; }

		/// <summary>The value as a number; a string value that is not one reads as 0.</summary>
		public int IntValue
		{
			get { int value; return int.TryParse(StringValue, out value) ? value : 0; }
			set { StringValue = value.ToString(); }
		}

		public Parameter Clone()
		{
			return (Parameter)MemberwiseClone();
		}

		public override string ToString()
		{
			return StringValue;
		}
	}
}
