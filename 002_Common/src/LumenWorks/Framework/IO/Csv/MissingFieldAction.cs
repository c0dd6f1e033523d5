namespace LumenWorks.Framework.IO.Csv
{
	/// <summary>Indicates the action to take when a field is missing.</summary>
	public enum MissingFieldAction
	{
		/// <summary>Indicates that a <see cref="MalformedCsvException"/> should be thrown.</summary>
		ParseError = 0,

		/// <summary>Replace by an empty string.</summary>
		ReplaceByEmpty,

		/// <summary>Replace by <see langword="null"/> (<see cref="Nothing"/> in Visual Basic).</summary>
		ReplaceByNull
	}
}
